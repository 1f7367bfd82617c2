/*
 * Enemy that, on every update while its main_mode is "入力待ち", builds an attack and queues it on the
 * battle scene's time_sequence_manager. Action nests two chains. atack_chain runs a before step,
 * then a damage step that holds main_chain, then an after step. main_chain sets the owner's
 * sub_mode_atack_timer to 100, waits 10, plays a hit sound and applies one fixed damage value to
 * every target. Draw places a 300-by-300 texture at the square's rectangle, shifted down 50 and by
 * the drop-in and battle-effect offsets.
 */
using Prireto.Game.Character;
using Prireto.Game.Character.Player;
using Prireto.Game.Scene;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;

namespace Prireto.Game.Character.Enemy
{
    public class KinokoLv3 : CharacterBase
    {
        /// <summary>
        /// Gives the extra vertical offset added in Draw; it advances once per Update.
        /// </summary>
        private DropIn drop_in = new DropIn();
        public KinokoLv3(BattleScene battle_scene, Texture texture) : base(battle_scene)
        {
            this.texture = texture;
            status.group = "敵";
            SetMode("入力待ち", 10, 10);
            // hp starts equal to hp_max, so this enemy enters at its full 99; its score of 777 is
            // the largest of the three Kinoko levels.
            status.hp = status.hp_max = 99;
            status.score = 777;
        }

       

        public override void Draw()
        {
            var x = status.square.rect.X;
            var y = status.square.rect.Y;


            y += 50;

            y += drop_in.GetOffsetY();

            double efx, efy;
            GetOffsetByEffect(out efx, out efy);

            texture.Bind();
            GL.Color4(1d, 1d, 1d, 1d);
            Prireto.prireto.draw_manager.DrawRect(x + efx, y + efy, 300, 300, 0);
        }

        public override void Update()
        {
            // base.Update runs before the switch, so any mode change it makes is already visible
            // to the mode check below.
            base.Update();
            drop_in.Update();
            switch (status.main_mode)
            {
                // Action tests the same mode itself, so an attack is queued only while main_mode
                // is still "入力待ち" when it runs.
                case "入力待ち":
                    // 攻撃
                    Action("攻撃");
                    break;
            }


        }

        public override void Action(string command)
        {
            // Only the first space-separated word picks the command; any other word falls through
            // the switch and queues nothing.
            var com = command.Split(' ');

            if (status.main_mode == "入力待ち")
            {
                switch (com[0])
                {

                    // The damage is worked out once here from base 40 through
                    // GetDamageAtachBattleEffect, and the target lambda below reuses that value
                    // for every character it receives.
                    case "攻撃":
                        // メイン動作
                        var atack_value = GetDamageAtachBattleEffect(40);

                        // ダメージ計算
                        TimeSequenceActionChain main_chain = new TimeSequenceActionChain();
                        main_chain.character = this;
                        main_chain.actions.Add(new TimeSequenceAction_Action(() => { }));
                        main_chain.actions.Add(new TimeSequenceAction_OwnerAction((CharacterBase character) =>
                        { character.status.sub_mode_atack_timer = 100; }));
                        main_chain.actions.Add(new TimeSequenceAction_Waite(10));

                        main_chain.actions.Add(new TimeSequenceAction_Action(() =>
                        {
                            new Sound("data/sound/戦闘／ダメージを受けた/A5_04105.WAV",0.7);
                        }));
                        main_chain.actions.Add(new TimeSequenceAction_TargetAction((List<CharacterBase> characters) =>
                        {
                            foreach (var i in characters)
                            {
                                i.EffectDamage(atack_value);
                            }
                        }));

                        TimeSequenceActionChain atack_chain = new TimeSequenceActionChain();
                        atack_chain.character = this;
                        // The before and after steps are given 70 and 40, and the damage step gets
                        // the target string "敵 全体" along with main_chain.
                        atack_chain.actions.Add(new TimeSequenceAction_ActionBefore(this, 70, () => { }));
                        atack_chain.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "敵 全体", main_chain));
                        atack_chain.actions.Add(new TimeSequenceAction_ActionAfter(this, 40));



                        battle_scene.time_sequence_manager.action_chains.Add(atack_chain);

                        break;

                }
            }
        }
    }
}

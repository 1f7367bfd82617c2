/*
 * Enemy that, while its mode is "入力待ち", queues an attack every update on the battle scene's
 * time_sequence_manager. The attack is an outer chain (before step, damage step, after step) whose
 * damage step wraps an inner chain. The inner chain sets the attack timer to 100, waits 10, plays
 * a hit sound and deals a precomputed damage value to each target. Draw puts its 300-by-300
 * texture at its square's rectangle, shifted by 50, the drop-in offset and the effect offset.
 */
using Prireto.Game.Character;
using Prireto.Game.Character.Player;
using Prireto.Game.Scene;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;

namespace Prireto.Game.Character.Enemy
{
    public class KinokoLv1 : CharacterBase
    {
        /// <summary>
        /// Supplies the vertical drop-in offset read by Draw and advanced in Update.
        /// </summary>
        private DropIn drop_in = new DropIn();
        public KinokoLv1(BattleScene battle_scene, Texture texture) : base(battle_scene)
        {
            this.texture = texture;
            status.group = "敵";
            
            SetMode("入力待ち", 10, 10);
            // Lowest hp of the three levels at 33, with a score of 7; hp and hp_max start equal.
            status.hp = status.hp_max = 33;
            status.score = 7;
            texture = new Texture("data/image/enemy/kinoko_lv1.png");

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
            // The base update runs before the mode switch, so the switch reads the mode after it.
            base.Update();
            drop_in.Update();
            switch (status.main_mode)
            {
                // Action repeats the mode check, so nothing is queued once main_mode is no longer
                // "入力待ち".
                case "入力待ち":
                    // 攻撃
                    Action("攻撃");
                    break;
            }


        }

        public override void Action(string command)
        {
            // Only the first word of the command, split on spaces, is matched.
            var com = command.Split(' ');

            if (status.main_mode == "入力待ち")
            {
                switch (com[0])
                {

                    // Damage is computed once from base 25 through GetDamageAtachBattleEffect and
                    // shared by all targets of this hit.
                    case "攻撃":
                        // メイン動作
                        var atack_value = GetDamageAtachBattleEffect(25);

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
                        // This level waits 80 before and 60 after, and its damage step is given "敵
                        // 単体" rather than the "敵 全体" used by the higher levels.
                        atack_chain.actions.Add(new TimeSequenceAction_ActionBefore(this, 80, () => { }));
                        atack_chain.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "敵 単体", main_chain));
                        atack_chain.actions.Add(new TimeSequenceAction_ActionAfter(this, 60));
                        


                        battle_scene.time_sequence_manager.action_chains.Add(atack_chain);

                        break;

                }
            }
        }
    }
}

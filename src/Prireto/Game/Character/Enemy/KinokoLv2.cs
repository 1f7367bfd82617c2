/*
 * Enemy that, on every update while in the "入力待ち" mode, queues an attack on the scene's
 * time_sequence_manager. An outer chain runs a before step, a damage step wrapping an inner chain,
 * and an after step. The inner chain sets the owner's attack timer to 100, waits 10, plays a hit
 * sound and damages each target by one precomputed value. Draw shows a 300-by-300 texture at its
 * square, lowered by 50 plus the drop-in and effect offsets.
 */
using Prireto.Game.Character;
using Prireto.Game.Character.Player;
using Prireto.Game.Scene;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;

namespace Prireto.Game.Character.Enemy
{
    public class KinokoLv2 : CharacterBase
    {
        /// <summary>
        /// Vertical entry offset used by Draw; Update advances it once per frame.
        /// </summary>
        private DropIn drop_in = new DropIn();
        public KinokoLv2(BattleScene battle_scene, Texture texture) : base(battle_scene)
        {
            this.texture = texture;
            status.group = "敵";

            SetMode("入力待ち", 10, 10);
            // This level has the most hp of the three (250) but the smallest base damage (5)
            // below, and a score of 77.
            status.hp = status.hp_max = 250;
            status.score = 77;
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
            // base.Update comes first, so the mode switch sees any change the base class made this
            // frame.
            base.Update();
            drop_in.Update();
            switch (status.main_mode)
            {
                // The attack is queued again only if Action still finds main_mode equal to "入力待ち".
                case "入力待ち":
                    // 攻撃
                    Action("攻撃");
                    break;
            }


        }

        public override void Action(string command)
        {
            // The first space-separated word selects the command; an unmatched word does nothing.
            var com = command.Split(' ');

            if (status.main_mode == "入力待ち")
            {
                switch (com[0])
                {

                    // Base 5 is passed through GetDamageAtachBattleEffect once when the chain is
                    // built; later changes do not alter this hit.
                    case "攻撃":
                        // メイン動作
                        var atack_value = GetDamageAtachBattleEffect(5);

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
                        // Before and after steps take 50 and 60; the damage step targets "敵 全体"
                        // and runs main_chain.
                        atack_chain.actions.Add(new TimeSequenceAction_ActionBefore(this, 50, () => { }));
                        atack_chain.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "敵 全体", main_chain));
                        atack_chain.actions.Add(new TimeSequenceAction_ActionAfter(this, 60));
                        


                        battle_scene.time_sequence_manager.action_chains.Add(atack_chain);

                        break;

                }
            }
        }
    }
}

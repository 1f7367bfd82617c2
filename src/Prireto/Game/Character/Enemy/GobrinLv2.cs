/*
 * Defines the stronger goblin enemy, which starts with 33 hit points and a score of 21 and attacks
 * with a base power of 13. Update advances the base character and the DropIn animation, then calls
 * Action whenever the mode is "入力待ち". Action builds two time-sequence chains and gives only the
 * outer one to the battle scene's time_sequence_manager; the inner one carries the attack timer,
 * the sound and the damage steps.
 */
using static Prireto.Prireto;
using OpenTK;
using System;
using System.Collections.Generic;
using Prireto.Game.Scene;
using OpenTK.Graphics.OpenGL;

namespace Prireto.Game.Character.Enemy
{
    public class GobrinLv2 : CharacterBase
    {
        private DropIn drop_in = new DropIn();

        public GobrinLv2(BattleScene battle_scene, Texture texture) : base(battle_scene)
        {
            status.group = "敵";
            // Both hit point fields are set together, so the enemy starts at full health.
            status.hp = status.hp_max = 33;
            status.score = 21;
            SetMode("入力待ち", 10, 10);

            this.texture = texture;
        }

        public override void Draw()
        {
            int draw_x = status.square.rect.X;
            // The 50-pixel shift and the drop offset are both applied before the effect offsets
            // are added, so any effect movement is layered on top of the fall.
            int draw_y = status.square.rect.Y + 50;
            draw_y += this.drop_in.GetOffsetY();

            double effect_x;
            double effect_y;
            GetOffsetByEffect(out effect_x, out effect_y);

            texture.Bind();
            // Resets the current OpenGL colour to opaque white so that a tint left by earlier
            // drawing does not colour this texture.
            GL.Color4(1d, 1d, 1d, 1d);
            prireto.draw_manager.DrawRect(draw_x + effect_x, draw_y + effect_y, 300, 300, 0);
        }

        public override void Update()
        {
            base.Update();

            drop_in.Update();

            switch (status.main_mode)
            {
                // An enemy takes no player input: every Update spent in this mode issues the
                // attack command straight away.
                case "入力待ち":
                    // 攻撃
                    Action("攻撃");
                    break;
            }
        }

        public override void Action(string command)
        {
            string[] strs = command.Split(' ');

            if (status.main_mode == "入力待ち")
            {
                switch (strs[0])
                {
                    case "攻撃":
                        // The damage is worked out once here and captured by the lambda below, so
                        // every target of this attack takes the same value.
                        int damage = GetDamageAtachBattleEffect(13, true);

                        TimeSequenceActionChain tsa2 = new TimeSequenceActionChain();
                        tsa2.character = this;
                        tsa2.actions.Add(new TimeSequenceAction_Action(() =>
                        {
                        }));
                        tsa2.actions.Add(new TimeSequenceAction_OwnerAction(
                            (CharacterBase character) =>
                            {
                                character.status.sub_mode_atack_timer = 100;
                            }));
                        tsa2.actions.Add(new TimeSequenceAction_Waite(10));
                        tsa2.actions.Add(new TimeSequenceAction_Action(() =>
                        {
                            new Sound("data/sound/戦闘／ダメージを受けた/A5_04105.WAV", 0.7, 0, false);
                        }));
                        tsa2.actions.Add(new TimeSequenceAction_TargetAction(
                            (List<CharacterBase> characters) =>
                            {
                                foreach (CharacterBase cb in characters)
                                {
                                    cb.EffectDamage(damage);
                                }
                            }));

                        TimeSequenceActionChain tsa = new TimeSequenceActionChain();
                        tsa.character = this;
                        tsa.actions.Add(new TimeSequenceAction_ActionBefore(this, 50,
                            () =>
                            {
                            }));
                        tsa.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene,
                            this, "敵 単体", tsa2));
                        tsa.actions.Add(new TimeSequenceAction_ActionAfter(this, 60));
                        battle_scene.time_sequence_manager.action_chains.Add(tsa);

                        break;
                }
            }
        }
    }
}

/*
 * Defines the weaker goblin enemy, which follows GobrinLv2 step for step but starts with 10 hit
 * points, awards a score of 3 and attacks with a base power of 8. Also declares DropIn, the
 * fall-and-bounce offset used by both goblins. Each goblin owns one DropIn, ticks it after
 * base.Update and reads GetOffsetY in Draw.
 */
using static Prireto.Prireto;
using OpenTK;
using System;
using System.Collections.Generic;
using Prireto.Game.Scene;
using OpenTK.Graphics.OpenGL;

namespace Prireto.Game.Character.Enemy
{
    public class GobrinLv1 : CharacterBase
    {
        private DropIn drop_in = new DropIn();

        public GobrinLv1(BattleScene battle_scene, Texture texture) : base(battle_scene)
        {
            status.group = "敵";
            status.hp = status.hp_max = 10;
            status.score = 3;
            SetMode("入力待ち", 10, 10);

            this.texture = texture;
        }

        public override void Draw()
        {
            int draw_x = status.square.rect.X;
            int draw_y = status.square.rect.Y + 50;
            draw_y += this.drop_in.GetOffsetY();

            double effect_x;
            double effect_y;
            GetOffsetByEffect(out effect_x, out effect_y);

            texture.Bind();
            GL.Color4(1d, 1d, 1d, 1d);
            prireto.draw_manager.DrawRect(draw_x + effect_x, draw_y + effect_y, 300, 300, 0);
        }

        public override void Update()
        {
            base.Update();

            drop_in.Update();

            switch (status.main_mode)
            {
                case "入力待ち":
                    // 攻撃
                    Action("攻撃");
                    break;
            }
        }

        public override void Action(string command)
        {
            // Only the first space-separated word picks the command, so extra words are ignored
            // and an empty string matches no case.
            string[] strs = command.Split(' ');

            if (status.main_mode == "入力待ち")
            {
                switch (strs[0])
                {
                    case "攻撃":
                        int damage = GetDamageAtachBattleEffect(8, true);

                        TimeSequenceActionChain tsa2 = new TimeSequenceActionChain();
                        tsa2.character = this;
                        // The inner chain runs in list order: an empty step, then setting the
                        // owner's attack timer to 100, a wait of 10, the hit sound, and finally
                        // damage to each character in the list it is given.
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
                        // The inner chain tsa2 is passed in here with the target spec "敵 単体" and
                        // is not registered itself. Only the outer chain, framed by the before and
                        // after steps of 50 and 60, is added to the manager.
                        tsa.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene,
                            this, "敵 単体", tsa2));
                        tsa.actions.Add(new TimeSequenceAction_ActionAfter(this, 60));
                        battle_scene.time_sequence_manager.action_chains.Add(tsa);

                        break;
                }
            }
        }
    }

    public class DropIn
    {
        private int start_timer = 100;
        private double start_pos = -1000;
        private double start_speed = 10;

        public DropIn() { }

        public void Update()
        {
            // ゲーム開始_落下アニメ
            if (start_timer > 0)
            {
                start_timer--;
                start_pos += start_speed;
                start_speed += 5;

                // Worked example: the fall starts at -1000 with a speed of 10 that grows by 5 on
                // each call. The 18th call leaves the position at -55, and the 19th adds 100 to
                // reach 45. That is clamped to 0, and the speed of 105 becomes (int)(-52.5) = -52,
                // a rebound at about half speed.
                if (start_pos > 0)
                {
                    start_pos = 0;
                    start_speed = (int)(-start_speed * 0.5);
                }
            }
        }

        public int GetOffsetY()
        {
            if (start_timer > 0)
            {
                // In the last 29 calls the offset is scaled by start_timer/30 (at 15 it is half
                // the position), so it eases to 0 instead of snapping when the timer runs out.
                if (start_timer < 30)
                {
                    return -(int)(start_pos * (start_timer / 30.0));
                }
                else
                {
                    return -(int)(start_pos);
                }
            }

            return 0;
        }
    }
}

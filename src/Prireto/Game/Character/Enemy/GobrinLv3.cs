/*
 * Defines an enemy that draws one textured square and attacks without input. Whenever Update finds
 * it in 入力待ち, it calls Action with 攻撃. Action builds an inner chain (empty step, attack timer,
 * wait, hit sound, damage to targets) and wraps it in a control chain of a before wait, a target
 * step and an after wait. The control chain is then handed to the battle scene's time sequence
 * manager. The damage is fixed when the chain is built, so it reflects battle effects at that
 * moment.
 */
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using Prireto.Game.Scene;

namespace Prireto.Game.Character.Enemy
{
    public class GobrinLv3 : CharacterBase
    {
        /// <summary>
        /// Supplies the vertical offset that Draw adds to the sprite; it is advanced once per
        /// Update.
        /// </summary>
        DropIn drop_in = new DropIn();
        public GobrinLv3(BattleScene battle_scene,Texture texture) : base(battle_scene)
        {
            status.group = "敵";
            status.hp = status.hp_max = 70;
            status.score = 50;

            SetMode("入力待ち", 10, 10);

            this.texture = texture;
        }
        public override void Draw()
        {
            // The sprite is drawn 50 below the square's top, shifted by the drop-in offset and the
            // effect offsets, at a fixed 300 by 300 with a white tint.
            int mx = status.square.rect.X;
            int my = status.square.rect.Y + 50;
            my += drop_in.GetOffsetY();
            double ox, oy;
            GetOffsetByEffect(out ox, out oy);
            this.texture.Bind();
            GL.Color4(1.0, 1.0, 1.0, 1.0);
            Prireto.prireto.draw_manager.DrawRect(mx + ox, my + oy, 300, 300, 0);
        }
        public override void Update()
        {
            base.Update();
            drop_in.Update();
            switch (status.main_mode)
            {
                // Action changes no mode itself, so each Update spent in 入力待ち queues another
                // attack chain.
                case "入力待ち": Action("攻撃");break;
            }
        }

        public override void Action(string command)
        {
            string[] splited_commands = command.Split(' ');

            if (status.main_mode == "入力待ち")
            {
                string action = splited_commands[0];
                if (action == "攻撃")
                {
                    // Computed once here and captured by the closure below, so effects added or
                    // removed after queuing do not change this hit.
                    int damage = GetDamageAtachBattleEffect(25, true);
                    //ダメージ
                    TimeSequenceActionChain tsac_atack = new TimeSequenceActionChain();
                    tsac_atack.character = this;
                    tsac_atack.actions.Add(new TimeSequenceAction_Action(() => { }));
                    tsac_atack.actions.Add(new TimeSequenceAction_OwnerAction((character) => { character.status.sub_mode_atack_timer = 100; }));
                    tsac_atack.actions.Add(new TimeSequenceAction_Waite(10));    //こうか音
                    tsac_atack.actions.Add(new TimeSequenceAction_Action(() => { new Sound("data/sound/戦闘／ダメージを受けた/A5_04105.WAV", 0.7, 0, false); }));    //こうか音
                    tsac_atack.actions.Add(new TimeSequenceAction_TargetAction(delegate (List<CharacterBase> characters)
                    {
                        foreach(CharacterBase character in characters)
                        {
                            character.EffectDamage(damage);
                        }
                    }));

                    //行動チェイン
                    TimeSequenceActionChain tsac_control = new TimeSequenceActionChain();
                    tsac_control.character = this;
                    tsac_control.actions.Add(new TimeSequenceAction_ActionBefore(this, 50, () => {
                    }));
                    // The inner chain runs through this step with the 敵 単体 target string, between
                    // a before wait of 50 and an after wait of 60.
                    tsac_control.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "敵 単体", tsac_atack));
                    tsac_control.actions.Add(new TimeSequenceAction_ActionAfter(this, 60));
                    battle_scene.time_sequence_manager.action_chains.Add(tsac_control);
                }
            }
        }
    }
}

/*
 * Defines a second player character with the same draw priorities and chain pattern as Aoichan,
 * using a sword pose and its own voice lines. Its attack combines a flat value, a bonus when
 * square.pos.X is 0, and the OTL/YDK rate. Its only spell gives every ally a Kanzen_Damage_Mukou
 * effect. A DEBUG switch turns the attack into a fast 999 hit on every enemy.
 */
using Prireto.Game.Scene;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;

namespace Prireto.Game.Character.Player
{
    public class Yukarisan : CharacterBase
    {
        /// <summary>
        /// Read only in the attack branch; when true, the attack deals 999 to 敵 全体 with waits of 10
        /// before and after.
        /// </summary>
        static readonly bool DEBUG = false;
        public Yukarisan(BattleScene battle_scene) : base(battle_scene)
        {
            status.group = "味方";
            // Starts on the same square that 前へ selects.
            status.square = battle_scene.battle_stage.GetSquare(status.group, 0, 1);
            status.hp = status.hp_max = 180;

            SetMode("入力待ち", 10, 10);
        }
        public override void Update()
        {
            base.Update();
        }
        public override void Draw()
        {
            int mx = status.square.rect.X;
            int my = status.square.rect.Y + 50;
            double ox, oy;
            GetOffsetByEffect(out ox, out oy);


            // The attack pose with 剣 outranks the damage pose, which in turn outranks the mode
            // pose.
            if (status.sub_mode_atack_timer > 0)
            {
                Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, "結月ゆかり", "攻撃", "up move", "", "剣");
                return;
            }
            if(status.sub_mode_damage_timer > 0)
            {
                Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, "結月ゆかり", "ダメージ", "down", "", "");
                return;
            }
            switch (status.main_mode)
            {
                case "戦闘不能": Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, "結月ゆかり", "戦闘不能", "", "", ""); break;
                case "入力待ち": Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, "結月ゆかり", "入力待ち", "down move", "", ""); break;
                case "行動前待機": Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, "結月ゆかり", "待機中", "", "", ""); break;
                case "行動後待機": Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, "結月ゆかり", "待機中","down", "", ""); break;
                default: Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, "結月ゆかり", "入力待ち", "", "", ""); break;
            }
             
        }
        public override void Action(string command)
        {
            // 移動 and 魔法 read the second word, so they need a two-word command; modes other than
            // 入力待ち ignore the command.
            string[] splited_commands = command.Split(' ');

            if (status.main_mode == "入力待ち")
            {
                string action = splited_commands[0];
                if (action == "攻撃")
                {
                    int damage = 15;
                    string target_type = "敵 単体";
                    int before_timing = 30;
                    int after_timing = 40;
                    if (DEBUG)
                    {
                        damage = 999;
                        target_type = "敵 全体";
                        before_timing = 10;
                        after_timing = 10;
                    }

                    double rate = 1;
                    // Order matters: the +3 is added before the rate, so it is scaled too.
                    // Example: with square.pos.X at 0 and OTL present, (15 + 3) × 0.85 = 15.3,
                    // truncated to 15. A DEBUG 999 is scaled the same way.
                    if (status.square.pos.X == 0) damage += 3;//攻撃有利なら攻撃力増加

                    if (CheckBattleEffects((bf) => { if (bf is BattleEffect.OTL) return true; else return false; })) rate -= 0.15;
                    if (CheckBattleEffects((bf) => { if (bf is BattleEffect.YDK) return true; else return false; })) rate += 0.15;
                    damage = (int)(damage * rate);
                    //ダメージチェイン
                    TimeSequenceActionChain tsac_atack = new TimeSequenceActionChain();
                    tsac_atack.character = this;
                    tsac_atack.actions.Add(new TimeSequenceAction_Action(() => { new Sound("data/sound/結月ゆかり/おりゃーーーー.wav", 1, 0, false); }));
                    // Inner chain: battle cry, attack pose timer set to 100, a wait of 30, the hit
                    // sound, then the damage fixed above applied to each non-null target.
                    tsac_atack.actions.Add(new TimeSequenceAction_OwnerAction((character) => { character.status.sub_mode_atack_timer = 100; }));
                    tsac_atack.actions.Add(new TimeSequenceAction_Waite(30));    //こうか音
                    tsac_atack.actions.Add(new TimeSequenceAction_Action(() => { new Sound("data/sound/戦闘／ダメージを受けた/A5_04105.WAV", 0.7, 0, false); }));    //こうか音
                    tsac_atack.actions.Add(new TimeSequenceAction_TargetAction(delegate (List<CharacterBase> characters)
                    {
                        foreach (CharacterBase character in characters)
                        {
                            if (character == null) continue;
                            character.EffectDamage(damage);
                        }
                    }));

                    //行動チェイン
                    TimeSequenceActionChain tsac_control = new TimeSequenceActionChain();
                    tsac_control.character = this;
                    // Waits before_timing and plays one of three voice lines; DEBUG shortens this
                    // wait and the after wait to 10.
                    tsac_control.actions.Add(new TimeSequenceAction_ActionBefore(this, before_timing, () =>
                    {
                        switch (Prireto.prireto.random.Next(0, 3))
                        {
                            case 0: new Sound("data/sound/結月ゆかり/まぁ、見ててくださいよ.wav", 1, 0, false); break;
                            case 1: new Sound("data/sound/結月ゆかり/まかせてください.wav", 1, 0, false); break;
                            case 2: new Sound("data/sound/結月ゆかり/私の出番ですね.wav", 1, 0, false); break;
                        }
                    }));
                    // target_type is 敵 単体 unless DEBUG switched it to 敵 全体.
                    tsac_control.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, target_type, tsac_atack));
                    tsac_control.actions.Add(new TimeSequenceAction_ActionAfter(this, after_timing));
                    battle_scene.time_sequence_manager.action_chains.Add(tsac_control); 
                    return;
                }
                if (action == "移動")
                {
                    string menu = splited_commands[1];
                    // Moves immediately with no chain; unknown menus leave the square as it is.
                    if (menu == "前へ") status.square = battle_scene.battle_stage.GetSquare(status.group, 0, 1);
                    if (menu == "後ろへ") status.square = battle_scene.battle_stage.GetSquare(status.group, 1, 1);
                    return;
                }
                if (action == "魔法")
                {
                    string menu = splited_commands[1];
                    // Only this menu is handled; any other 魔法 menu queues nothing and falls out of
                    // the method.
                    if (menu == "パーフェクトウォール")
                    {
                        //効果チェイン付与アクション
                        TimeSequenceActionChain tsac_atack_set_kanzen_damage_mukou = new TimeSequenceActionChain();
                        tsac_atack_set_kanzen_damage_mukou.character = this;
                        tsac_atack_set_kanzen_damage_mukou.actions.Add(new TimeSequenceAction_Action(() => { new Sound("data/sound/結月ゆかり/パーフェクトウォール.wav", 1.5, 0, false); }));
                        tsac_atack_set_kanzen_damage_mukou.actions.Add(new TimeSequenceAction_OwnerAction((character) => { character.status.sub_mode_atack_timer = 100; }));
                        tsac_atack_set_kanzen_damage_mukou.actions.Add(new TimeSequenceAction_Waite(30));
                        tsac_atack_set_kanzen_damage_mukou.actions.Add(new TimeSequenceAction_TargetAction(delegate (List<CharacterBase> characters)
                        {
                            foreach (CharacterBase character in characters)
                            {
                                // Every ally chosen by 味方 全体 gets its own Kanzen_Damage_Mukou
                                // instance, constructed with that ally.
                                character.battle_effects.Add(new BattleEffect.Kanzen_Damage_Mukou(character));
                            }
                        }));
                        //行動チェイン
                        TimeSequenceActionChain tsac_control = new TimeSequenceActionChain();
                        tsac_control.character = this;
                        tsac_control.actions.Add(new TimeSequenceAction_ActionBefore(this, 40, () => {
                            switch (Prireto.prireto.random.Next(0, 3))
                            {
                                case 0: new Sound("data/sound/結月ゆかり/まぁ、見ててくださいよ.wav", 1, 0, false); break;
                                case 1: new Sound("data/sound/結月ゆかり/まかせてください.wav", 1, 0, false); break;
                                case 2: new Sound("data/sound/結月ゆかり/私の出番ですね.wav", 1, 0, false); break;
                            }
                        }));
                        tsac_control.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "味方 全体", tsac_atack_set_kanzen_damage_mukou));
                        // The after wait of 120 is the longest of any action in these classes.
                        tsac_control.actions.Add(new TimeSequenceAction_ActionAfter(this, 120));
                        battle_scene.time_sequence_manager.action_chains.Add(tsac_control);

                        return;
                    }
                }
            }
        }
    }
}

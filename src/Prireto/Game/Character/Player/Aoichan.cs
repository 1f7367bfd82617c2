/*
 * Defines a player character whose Draw picks a pose from its timers and mode, and whose Action
 * turns a space-separated command into queued battle chains. Every queued action has the same
 * shape: an inner chain of voice, attack timer, wait and a target callback. That inner chain is
 * wrapped in a control chain of a before step with a random voice line, a target step given a
 * target string, and an after wait. The control chain is added to the scene's time sequence
 * manager. Commands are only acted on in 入力待ち; 移動 changes the square at once instead of queuing,
 * and taking damage also plays a voice clip.
 */
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using Prireto.Game.Scene;

namespace Prireto.Game.Character.Player
{
    public class Aoichan : CharacterBase
    {
        /// <summary>
        /// Passed to draw_human for every pose, so it selects this character's sprite set.
        /// </summary>
        string human_name = "琴葉葵";
        public Aoichan(BattleScene battle_scene) : base(battle_scene)
        {
            status.group = "味方";
            // Starts on the same square that 後ろへ selects.
            status.square = battle_scene.battle_stage.GetSquare(status.group, 1, 0);
            status.hp = status.hp_max = 120;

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
            double ox,oy;
            // The offsets from GetOffsetByEffect are truncated to int before being added to the
            // square's position.
            GetOffsetByEffect(out ox, out oy);
            // Pose priority: a running attack timer wins over a damage timer, and both win over
            // the main mode, so a character hit mid-swing keeps the attack pose.
            if (status.sub_mode_atack_timer > 0)
            {
                Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, human_name, "攻撃", "up move", "", "短剣");
                return;
            }
            if(status.sub_mode_damage_timer > 0)
            {
                Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, human_name, "ダメージ", "down", "", "");
                return;
            }
            switch (status.main_mode)
            {
                case "戦闘不能": Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, human_name, "戦闘不能", "", "", "");break;
                case "入力待ち": Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, human_name, "入力待ち", "down move", "", ""); break;
                case "行動前待機": Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, human_name, "待機中", "", "", ""); break;
                case "行動後待機": Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, human_name, "待機中","down", "", ""); break;
                // Any other mode falls back to the 入力待ち pose without the move flag.
                default: Prireto.prireto.draw_human.Draw(mx + (int)ox, my + (int)oy, human_name, "入力待ち", "", "", ""); break;
            }
             
        }
        public override void Action(string command)
        {
            // 移動 and 魔法 index the second word, so a one-word form of those commands throws
            // IndexOutOfRangeException.
            string[] splited_commands = command.Split(' ');

            // In any other mode the command is ignored and nothing is queued.
            if (status.main_mode == "入力待ち")
            {
                string action = splited_commands[0];
                if (action == "攻撃")
                {
                    int damage = 11;
                    // Example: 11 normally and 14 when square.pos.X is 0; this value is used as
                    // is, with no OTL or YDK rate.
                    if (status.square.pos.X == 0) damage += 3;//攻撃有利なら攻撃力増加

                    //ダメージ
                    TimeSequenceActionChain tsac_atack = new TimeSequenceActionChain();
                    tsac_atack.character = this;
                    // Inner chain order: battle cry, attack pose timer set to 100, a wait of 30,
                    // the hit sound, then damage using the value fixed above.
                    tsac_atack.actions.Add(new TimeSequenceAction_Action(() => { new Sound("data/sound/琴葉葵/せいやーーーー.wav", 1, 0, false); }));
                    tsac_atack.actions.Add(new TimeSequenceAction_OwnerAction((character) => {character.status.sub_mode_atack_timer = 100;}));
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
                    // The before step waits 30 and plays one of three voice lines chosen by
                    // random.Next(0,3).
                    tsac_control.actions.Add(new TimeSequenceAction_ActionBefore(this, 30,()=> {
                        switch (Prireto.prireto.random.Next(0,3))
                        {
                            case 0:new Sound("data/sound/琴葉葵/いくよ.wav", 1, 0, false);break;
                            case 1:new Sound("data/sound/琴葉葵/わかった、ぶっとばすよ.wav", 1, 0, false); break;
                            case 2:new Sound("data/sound/琴葉葵/私の力が必要なのね.wav", 1, 0, false); break;
                        }
                    }));
                    // The target step receives 敵 単体 and runs the inner chain; the control chain is
                    // queued only after all three steps are in place.
                    tsac_control.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "敵 単体", tsac_atack));
                    tsac_control.actions.Add(new TimeSequenceAction_ActionAfter(this, 30));
                    battle_scene.time_sequence_manager.action_chains.Add(tsac_control);
                    return;
                }
                if(action == "移動")
                {
                    string menu = splited_commands[1];
                    // Moving takes effect immediately with no chain; menus other than 前へ and 後ろへ
                    // leave the square unchanged.
                    if (menu == "前へ") status.square = battle_scene.battle_stage.GetSquare(status.group, 0, 0);
                    if (menu == "後ろへ") status.square = battle_scene.battle_stage.GetSquare(status.group, 1, 0);
                    return;
                }
                if (action == "魔法")
                {
                    string menu = splited_commands[1];
                    if (menu == "ATM")
                    {
                        int healing = 80;
                        double rate = 1;
                        // Both checks look at this character's own effects. OTL lowers the rate by
                        // 0.15, YDK raises it by 0.15, and having both cancels out. Example: with
                        // only OTL, 80 × 0.85 gives 68 after the int cast truncates.
                        if (CheckBattleEffects((bf) => { if (bf is BattleEffect.OTL) return true; else return false; })) rate -= 0.15;
                        if (CheckBattleEffects((bf) => { if (bf is BattleEffect.YDK) return true; else return false; })) rate += 0.15;
                        healing = (int)(healing * rate);
                        //回復行動
                        TimeSequenceActionChain tsac_atack = new TimeSequenceActionChain();
                        tsac_atack.character = this;
                        tsac_atack.actions.Add(new TimeSequenceAction_Action(() => { new Sound("data/sound/琴葉葵/A,T,M.wav", 1.5, 0, false); }));
                        // Spells set the attack timer to 1 rather than the 100 used by 攻撃, so the
                        // attack pose only shows briefly.
                        tsac_atack.actions.Add(new TimeSequenceAction_OwnerAction((character) => { character.status.sub_mode_atack_timer = 1; }));
                        tsac_atack.actions.Add(new TimeSequenceAction_Waite(30));
                        tsac_atack.actions.Add(new TimeSequenceAction_TargetAction(delegate (List<CharacterBase> characters)
                        {
                            foreach (CharacterBase character in characters)
                            {
                                // Heals each target chosen for 味方 単体 by the amount fixed when the
                                // command was given.
                                character.EffectHealing(healing);
                            }
                        }));

                        //行動チェイン
                        TimeSequenceActionChain tsac_control = new TimeSequenceActionChain();
                        tsac_control.character = this;
                        tsac_control.actions.Add(new TimeSequenceAction_ActionBefore(this, 30, () => {
                            switch (Prireto.prireto.random.Next(0, 2))
                            {
                                case 0: new Sound("data/sound/琴葉葵/いくよ.wav", 1, 0, false); break;
                                case 1: new Sound("data/sound/琴葉葵/私の力が必要なのね.wav", 1, 0, false); break;
                            }
                        }));
                        tsac_control.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "味方 単体", tsac_atack));
                        tsac_control.actions.Add(new TimeSequenceAction_ActionAfter(this, 50));
                        battle_scene.time_sequence_manager.action_chains.Add(tsac_control);
                    }
                    // The menu checks are separate ifs with no return between them; a word can
                    // match at most one, and an unknown menu queues nothing before the return
                    // below.
                    if (menu == "YDK")
                    {
                        //効果チェイン付与アクション
                        TimeSequenceActionChain tsac_atack_set_ydk = new TimeSequenceActionChain();
                        tsac_atack_set_ydk.character = this;
                        tsac_atack_set_ydk.actions.Add(new TimeSequenceAction_Action(() => { new Sound("data/sound/琴葉葵/Y,D,K.wav", 1.5, 0, false); }));
                        tsac_atack_set_ydk.actions.Add(new TimeSequenceAction_OwnerAction((character) => { character.status.sub_mode_atack_timer = 1; }));
                        tsac_atack_set_ydk.actions.Add(new TimeSequenceAction_Waite(30));
                        tsac_atack_set_ydk.actions.Add(new TimeSequenceAction_TargetAction(delegate (List<CharacterBase> characters)
                        {
                            foreach (CharacterBase character in characters)
                            {
                                // Each ally target gets its own YDK instance built with itself. In
                                // the rate checks of this class and Yukarisan's attack, a YDK on
                                // the acting character adds 0.15.
                                character.battle_effects.Add(new BattleEffect.YDK(character));
                            }
                        }));
                        //行動チェイン
                        TimeSequenceActionChain tsac_control = new TimeSequenceActionChain();
                        tsac_control.character = this;
                        tsac_control.actions.Add(new TimeSequenceAction_ActionBefore(this, 20, () => {
                            switch (Prireto.prireto.random.Next(0, 2))
                            {
                                case 0: new Sound("data/sound/琴葉葵/いくよ.wav", 1, 0, false); break;
                                case 1: new Sound("data/sound/琴葉葵/私の力が必要なのね.wav", 1, 0, false); break;
                            }
                        }));
                        tsac_control.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "味方 単体", tsac_atack_set_ydk));
                        tsac_control.actions.Add(new TimeSequenceAction_ActionAfter(this, 30));
                        battle_scene.time_sequence_manager.action_chains.Add(tsac_control);
                    }
                    if (menu == "OTL")
                    {
                        //効果チェイン付与アクション
                        TimeSequenceActionChain tsac_atack_set_otl = new TimeSequenceActionChain();
                        tsac_atack_set_otl.character = this;
                        tsac_atack_set_otl.actions.Add(new TimeSequenceAction_Action(() => { new Sound("data/sound/琴葉葵/O,T,L.wav", 1.5, 0, false); }));
                        tsac_atack_set_otl.actions.Add(new TimeSequenceAction_OwnerAction((character) => { character.status.sub_mode_atack_timer = 1; }));
                        tsac_atack_set_otl.actions.Add(new TimeSequenceAction_Waite(30));
                        tsac_atack_set_otl.actions.Add(new TimeSequenceAction_TargetAction(delegate (List<CharacterBase> characters)
                        {
                            foreach (CharacterBase character in characters)
                            {
                                // OTL goes to an enemy chosen with 敵 単体 直接. On an acting
                                // character, the rate checks in this class and in Yukarisan's
                                // attack subtract 0.15 for it.
                                character.battle_effects.Add(new BattleEffect.OTL(character));
                            }
                        }));
                        //行動チェイン
                        TimeSequenceActionChain tsac_control = new TimeSequenceActionChain();
                        tsac_control.character = this;
                        tsac_control.actions.Add(new TimeSequenceAction_ActionBefore(this, 30, () => {
                            switch (Prireto.prireto.random.Next(0, 2))
                            {
                                case 0: new Sound("data/sound/琴葉葵/いくよ.wav", 1, 0, false); break;
                                case 1: new Sound("data/sound/琴葉葵/私の力が必要なのね.wav", 1, 0, false); break;
                            }
                        }));
                        tsac_control.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "敵 単体 直接", tsac_atack_set_otl));
                        tsac_control.actions.Add(new TimeSequenceAction_ActionAfter(this, 40));
                        battle_scene.time_sequence_manager.action_chains.Add(tsac_control);
                    }
                    if (menu == "ASMR")
                    {
                        // Takes its damage from GetDamageAtachBattleEffect with 40 and true, the
                        // same helper GobrinLv3 uses with 25; the value is fixed now and captured
                        // by the closure.
                        int damage = GetDamageAtachBattleEffect(40, true);
                        //ダメージチェイン
                        TimeSequenceActionChain tsac_atack = new TimeSequenceActionChain();
                        tsac_atack.character = this;
                        tsac_atack.actions.Add(new TimeSequenceAction_Action(() => { new Sound("data/sound/琴葉葵/A,S,M,R.wav", 1.5, 0, false); }));
                        tsac_atack.actions.Add(new TimeSequenceAction_OwnerAction((character) => { character.status.sub_mode_atack_timer = 1; }));
                        tsac_atack.actions.Add(new TimeSequenceAction_Waite(30));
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
                        tsac_control.actions.Add(new TimeSequenceAction_ActionBefore(this, 50, () => {
                            switch (Prireto.prireto.random.Next(0, 2))
                            {
                                case 0: new Sound("data/sound/琴葉葵/いくよ.wav", 1, 0, false); break;
                                case 1: new Sound("data/sound/琴葉葵/私の力が必要なのね.wav", 1, 0, false); break;
                            }
                        }));
                        // Uses the same 敵 単体 直接 target string as OTL, with waits of 50 before and
                        // after.
                        tsac_control.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "敵 単体 直接", tsac_atack));
                        tsac_control.actions.Add(new TimeSequenceAction_ActionAfter(this, 50));
                        battle_scene.time_sequence_manager.action_chains.Add(tsac_control);
                    }
                    // Reached after any 魔法 menu, whether it matched or not.
                    return;
                }     
            }
        }
        public override void EffectDamage(int value)
        {
            // The base handling runs first, then the hurt voice plays at half volume on every
            // call, whatever the value.
            base.EffectDamage(value);
            new Sound("data/sound/琴葉葵/うわーあっ.wav",0.5, 0, false);
        }
    }
}

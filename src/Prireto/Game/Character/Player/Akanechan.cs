/*
 * Defines a player-side battle character that draws itself from its timers and mode, and turns
 * text commands into queued, timed action chains. The constructor places it in the "味方" group on a
 * fixed square with 70 HP and puts it in the "入力待ち" mode. Action only reacts while main_mode is
 * "入力待ち". Each attack or spell builds an inner chain (voice, attack-pose timer, a Waite(30) pause,
 * hit sound, effect on the targets) and wraps it in an outer chain of pre-wait, targeting and
 * post-wait, which it then appends to the battle scene's time sequence manager. The private
 * sub_mode string is set to "詠唱中" by a spell's pre-wait callback and cleared when its inner chain
 * starts, so Draw can show a chanting pose in between.
 */
using Prireto.Game.BattleEffect;
using Prireto.Game.Character;
using Prireto.Game.Scene;
using OpenTK.Input;
using System;

namespace Prireto.Game.Character.Player
{
    /// <summary>
    /// Player character whose own battle behaviour is in Draw, Action and EffectDamage; Update only
    /// defers to CharacterBase.
    /// </summary>
    public class Akanechan : CharacterBase
    {
        /// <summary>
        /// Cast-phase flag read only by Draw in the "行動前待機" case. Each spell's pre-wait callback
        /// sets it to "詠唱中", and the first step of that spell's inner chain resets it to "". The
        /// basic attack never touches it, so its wind-up shows the plain 待機中 pose.
        /// </summary>
        string sub_mode = "";
        /// <summary>
        /// Sets group before requesting a square because GetSquare takes the group as its first
        /// argument; hp and hp_max both start at 70.
        /// </summary>
        public Akanechan(BattleScene battle_scene) : base(battle_scene)
        {
            status.group = "味方";
            // Starts on the square GetSquare returns for indexes 1, 2. The 移動 commands switch
            // between indexes 0 and 1 and keep the same second index, 2.
            status.square = battle_scene.battle_stage.GetSquare(status.group, 1, 2);
            status.hp = status.hp_max = 70;
            // Entering "入力待ち" here lets the first Action call do something, because Action ignores
            // commands while main_mode holds any other value.
            SetMode("入力待ち", 10, 10);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// 表示
        /// </summary>
        public override void Draw()
        {
            // The anchor is the square's rect origin shifted 50 pixels down. Every pose below adds
            // the effect offsets on top, truncated to int.
            int x = status.square.rect.X;
            int y = status.square.rect.Y + 50;
            double effect_offset_x, effect_offset_y;
            // The offsets come from the active battle effects and are computed once, so every
            // branch below is shifted by the same amount.
            GetOffsetByEffect(out effect_offset_x, out effect_offset_y);
            //攻撃中
            if (status.sub_mode_atack_timer > 0)
            {
                // The attack pose takes priority over everything else. Every inner chain built in
                // Action sets sub_mode_atack_timer to 100, so while that timer stays above zero
                // the damage and mode poses are not drawn.
                Prireto.prireto.draw_human.Draw(x + (int)effect_offset_x, y + (int)effect_offset_y, "琴葉茜", "攻撃", "up move", "", "杖");
            }
            else
            {
                //ダメージを受けている
                if (status.sub_mode_damage_timer > 0)
                {
                    // The damage pose is reached only when no attack timer is running, so a
                    // character hit during its swing keeps the attack pose.
                    Prireto.prireto.draw_human.Draw(x + (int)effect_offset_x, y + (int)effect_offset_y, "琴葉茜", "ダメージ", "down", "", "");
                }
                else
                {
                    // With neither timer active, main_mode picks the pose. Unlisted modes fall to
                    // the default case, which draws the 入力待ち pose without the "down move"
                    // argument.
                    switch (status.main_mode)
                    {
                        case "戦闘不能":
                            Prireto.prireto.draw_human.Draw(x + (int)effect_offset_x, y + (int)effect_offset_y, "琴葉茜", "戦闘不能", "", "", "");
                            break;
                        case "入力待ち":
                            Prireto.prireto.draw_human.Draw(x + (int)effect_offset_x, y + (int)effect_offset_y, "琴葉茜", "入力待ち", "down move", "", "");
                            break;

                        case "行動前待機":
                            // sub_mode is "詠唱中" only between a spell's pre-wait callback and the
                            // start of its inner chain. Outside that window, and for the basic
                            // attack, this case draws 待機中.
                            if (sub_mode == "詠唱中")
                            {
                                Prireto.prireto.draw_human.Draw(x + (int)effect_offset_x, y + (int)effect_offset_y, "琴葉茜", "詠唱中", "", "", "");
                            }
                            else
                            {
                                Prireto.prireto.draw_human.Draw(x + (int)effect_offset_x, y + (int)effect_offset_y, "琴葉茜", "待機中", "", "", "");
                            }
                            break;

                        case "行動後待機":
                            // After acting, the 待機中 pose is drawn with "down", which sets it apart
                            // from the pre-action 待機中 pose.
                            Prireto.prireto.draw_human.Draw(x + (int)effect_offset_x, y + (int)effect_offset_y, "琴葉茜", "待機中", "down", "", "");
                            break;

                        default:
                            Prireto.prireto.draw_human.Draw(x + (int)effect_offset_x, y + (int)effect_offset_y, "琴葉茜", "入力待ち", "", "", "");
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// アクション
        /// </summary>
        /// <param name="command">命令</param>
        public override void Action(string command)
        {
            // The command is a space-separated string. The first word picks the action, and 移動 and
            // 魔法 require a second word as their argument. Example: "魔法 ナイトメア" gives commands[0] =
            // "魔法" and commands[1] = "ナイトメア".
            string[] commands = command.Split(' ');
            //入力待ち
            if (status.main_mode == "入力待ち")
            {

                // Unknown first words reach default and do nothing, which leaves the character in
                // 入力待ち with nothing queued.
                switch (commands[0])
                {
                    //攻撃
                    case "攻撃":
                    {
                            // Base power 6 goes through the effect-adjusted damage helper. The
                            // second argument is false here and in every case except ナイトメア.
                            int damage = GetDamageAtachBattleEffect(6, false);
                            // Front-row bonus: if the helper returns 6 and the square's pos.X is
                            // 0, each target takes 9; otherwise it takes 6. The bonus is read when
                            // the command is issued, not when the hit lands.
                            if (status.square.pos.X == 0)
                            {
                                damage += 3;
                            }
                            // Default wind-up and recovery lengths, passed to ActionBefore and
                            // ActionAfter below.
                            int atack_waite = 50;
                            int after_action_waite = 40;
                            string atack_voice = "data/sound/琴葉茜/ほいやーーー.wav";
                            //ヒロイックドライブ中は待機時間短縮
                            if (CheckBattleEffects(bf => bf is HiroicDrive))
                            {
                                // While a HiroicDrive effect is on this character, both waits drop
                                // to 20, so the total falls from 50 + 40 = 90 to 40, and a
                                // different hit voice is chosen.
                                atack_waite = 20;
                                after_action_waite = 20;
                                atack_voice = "data/sound/琴葉茜/滅びよ.wav";
                            }
                            // The inner chain is handed to ActionDamage below. Its steps are
                            // listed in order: voice, attack pose, Waite(30), hit sound, damage.
                            // The damage step therefore comes after the pause rather than
                            // alongside the voice.
                            TimeSequenceActionChain action_chain_atack_damage = new TimeSequenceActionChain();
                            action_chain_atack_damage.character = this;
                            action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                            {
                                // atack_voice is captured by the lambda and is not reassigned
                                // after the HiroicDrive check above, so that check alone decides
                                // which clip plays.
                                new Sound(atack_voice);
                            }));
                            action_chain_atack_damage.actions.Add(new TimeSequenceAction_OwnerAction((character) =>
                            {
                                // Setting the owner's attack timer to 100 is what switches Draw
                                // into the attack pose.
                                character.status.sub_mode_atack_timer = 100;
                            }));
                            action_chain_atack_damage.actions.Add(new TimeSequenceAction_Waite(30));
                            action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                            {
                                new Sound("data/sound/戦闘／ダメージを受けた/A5_04105.WAV", 0.7);
                            }));
                            action_chain_atack_damage.actions.Add(new TimeSequenceAction_TargetAction((characters) =>
                            {
                                foreach (var character in characters)
                                {
                                    // damage was fixed when the command was issued. Every
                                    // character the targeting step supplies takes that same
                                    // amount, and null entries are skipped.
                                    character?.EffectDamage(damage);
                                }
                            }));
                            // The outer chain runs pre-wait with a voice, then targeting that
                            // carries the inner chain, then post-wait. Only this outer chain is
                            // registered with the manager.
                            TimeSequenceActionChain time_sequence_action_chain = new TimeSequenceActionChain();
                            time_sequence_action_chain.character = this;
                            time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionBefore(this, atack_waite, () =>
                            {
                                // HiroicDrive is checked again inside the callback, so this line
                                // reflects the effects present when the callback runs. The wait
                                // lengths, by contrast, were fixed when the command was issued.
                                if (CheckBattleEffects(bf => bf is HiroicDrive))
                                {
                                    new Sound("data/sound/琴葉茜/まかしとき.wav");
                                }
                                else
                                {
                                    new Sound("data/sound/琴葉茜/いくで.wav");
                                }
                            }));
                            // "敵 単体" is the target spec for this single-target attack. The spells
                            // pass "全体", "敵 全体", "味方 全体" or "自身".
                            time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "敵 単体", action_chain_atack_damage));
                            time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionAfter(this, after_action_waite));
                            // Appending the chain is the only scheduling step. Action itself never
                            // changes main_mode, so the 入力待ち check above stops a second command
                            // only once other code has moved the mode on.
                            battle_scene.time_sequence_manager.action_chains.Add(time_sequence_action_chain);
                        }

                        break;

                    //移動
                    case "移動":
                        // Movement takes effect at once, with no chain or wait, by replacing
                        // status.square. It changes the pos.X that the basic attack's bonus reads.
                        // Any other second word leaves the position unchanged.
                        switch (commands[1])
                        {
                            //前へ
                            case "前へ":
                                status.square = battle_scene.battle_stage.GetSquare(status.group, 0, 2);
                                break;

                            //後ろへ
                            case "後ろへ":
                                status.square = battle_scene.battle_stage.GetSquare(status.group, 1, 2);
                                break;
                        }
                        break;

                    //魔法
                    case "魔法":
                        // Every spell case builds the same two-chain shape as the basic attack.
                        // The cases differ in base power, cast wait, target spec, post-wait and
                        // the final effect step. Unknown spell names reach the empty default and
                        // nothing is queued.
                        switch (commands[1])
                        {
                            //なんでやねん
                            case "なんでやねん":
                                {
                                    // Power 999 goes through the helper for the damage side.
                                    // Healing starts at 80 and is scaled by a rate taken from
                                    // effects on the caster, not on the targets.
                                    int damage = GetDamageAtachBattleEffect(999, false);
                                    int healing = 80;
                                    double healing_rate = 1;
                                    //OTL状態なら回復量減少
                                    if (CheckBattleEffects(bf => bf is OTL))
                                    {
                                        // OTL lowers the rate by 0.15 and YDK raises it by 0.15;
                                        // both can apply and then cancel out. With OTL alone, 80 ×
                                        // 0.85 gives 68. With YDK alone the result is about 92,
                                        // and the int cast drops any fraction.
                                        healing_rate -= 0.15;
                                    }
                                    //YDK状態なら回復量増加
                                    if (CheckBattleEffects(bf => bf is YDK))
                                    {
                                        healing_rate += 0.15;
                                    }
                                    // Healing and damage are computed once here, so effects gained
                                    // or lost during the 250 cast wait do not change them.
                                    healing = (int)(healing * healing_rate);
                                    TimeSequenceActionChain action_chain_atack_damage = new TimeSequenceActionChain();
                                    action_chain_atack_damage.character = this;
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                                    {
                                        // Clearing sub_mode at the start of the inner chain ends
                                        // the chanting pose that Draw shows in 行動前待機.
                                        sub_mode = "";
                                        new Sound("data/sound/琴葉茜/なんでやねん_発動.wav", 1.5);
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_OwnerAction((character) =>
                                    {
                                        character.status.sub_mode_atack_timer = 100;
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Waite(30));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                                    {
                                        new Sound("data/sound/戦闘／ダメージを受けた/A5_04105.WAV", 0.7);
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_TargetAction((characters) =>
                                    {
                                        foreach (var character in characters)
                                        {
                                            // The "全体" spec lets both sides be targets. Group "味方"
                                            // decides who is healed, and every other target takes
                                            // the 999-based damage.
                                            if (character.status.group == "味方")
                                            {
                                                character?.EffectHealing(healing);
                                            }
                                            else
                                            {
                                                character?.EffectDamage(damage);
                                            }

                                        }
                                    }));
                                    TimeSequenceActionChain time_sequence_action_chain = new TimeSequenceActionChain();
                                    time_sequence_action_chain.character = this;
                                    // Cast wait 250, the longest here. The callback sets sub_mode
                                    // to "詠唱中" before the voice and chant clips start, so the
                                    // chanting pose appears for the whole wait.
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionBefore(this, 250, () =>
                                    {
                                        sub_mode = "詠唱中";
                                        new Sound("data/sound/琴葉茜/いくで.wav");
                                        new Sound("data/sound/琴葉茜/なんでやねん_詠唱.wav", 1, 1000);
                                    }));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "全体", action_chain_atack_damage));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionAfter(this, 60));
                                    battle_scene.time_sequence_manager.action_chains.Add(time_sequence_action_chain);
                                }
                                break;
                            //パンジャンドラム
                            case "パンジャンドラム":
                                {
                                    // Power 25 against all enemies ("敵 全体"), with a cast wait of
                                    // 100. Otherwise the steps match the basic attack's inner
                                    // chain.
                                    int damage = GetDamageAtachBattleEffect(25, false);
                                    TimeSequenceActionChain action_chain_atack_damage = new TimeSequenceActionChain();
                                    action_chain_atack_damage.character = this;
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                                    {
                                        sub_mode = "";
                                        new Sound("data/sound/琴葉茜/パンジャンドラム_発動.wav", 1.5);
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_OwnerAction((character) =>
                                    {
                                        character.status.sub_mode_atack_timer = 100;
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Waite(30));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                                    {
                                        new Sound("data/sound/戦闘／ダメージを受けた/A5_04105.WAV", 0.7);
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_TargetAction((characters) =>
                                    {
                                        foreach (var character in characters)
                                        {
                                            character?.EffectDamage(damage);
                                        }
                                    }));
                                    TimeSequenceActionChain time_sequence_action_chain = new TimeSequenceActionChain();
                                    time_sequence_action_chain.character = this;
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionBefore(this, 100, () =>
                                    {
                                        sub_mode = "詠唱中";
                                        new Sound("data/sound/琴葉茜/いくで.wav");
                                        new Sound("data/sound/琴葉茜/パンジャンドラム_詠唱.wav", 1, 1000);
                                    }));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "敵 全体", action_chain_atack_damage));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionAfter(this, 60));
                                    battle_scene.time_sequence_manager.action_chains.Add(time_sequence_action_chain);
                                }
                                break;

                            //ナイトメア
                            case "ナイトメア":
                                {
                                    // Power 35, and the only damage call in this class that passes
                                    // true as the helper's second argument.
                                    int damage = GetDamageAtachBattleEffect(35, true);
                                    TimeSequenceActionChain action_chain_atack_damage = new TimeSequenceActionChain();
                                    action_chain_atack_damage.character = this;
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                                    {
                                        sub_mode = "";
                                        new Sound("data/sound/琴葉茜/ナイトメア_発動.wav", 1.5);
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_OwnerAction((character) =>
                                    {
                                        character.status.sub_mode_atack_timer = 100;
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Waite(30));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                                    {
                                        new Sound("data/sound/戦闘／ダメージを受けた/A5_04105.WAV", 0.7);
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_TargetAction((characters) =>
                                    {
                                        foreach (var character in characters)
                                        {
                                            // Each target is damaged first. Then, if its main_mode
                                            // is "行動前待機", its wait_gage value is set to 0. A new
                                            // OTL instance that references this caster is then
                                            // added to every target, on every cast.
                                            character?.EffectDamage(damage);
                                            //行動前の待機段階なら中断
                                            if (character.status.main_mode == "行動前待機")
                                            {
                                                character.wait_gage.value = 0;
                                            }
                                            //OTL状態付与
                                            character.battle_effects.Add(new OTL(this));
                                        }
                                    }));
                                    TimeSequenceActionChain time_sequence_action_chain = new TimeSequenceActionChain();
                                    time_sequence_action_chain.character = this;
                                    // Cast wait 120, with the same chanting callback pattern as
                                    // the other spells.
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionBefore(this, 120, () =>
                                    {
                                        sub_mode = "詠唱中";
                                        new Sound("data/sound/琴葉茜/いくで.wav");
                                        new Sound("data/sound/琴葉茜/ナイトメア_詠唱.wav", 1, 1000);
                                    }));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "敵 全体", action_chain_atack_damage));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionAfter(this, 60));
                                    battle_scene.time_sequence_manager.action_chains.Add(time_sequence_action_chain);
                                }
                                break;

                            //デスマーチ
                            case "デスマーチ":
                                {

                                    // デスマーチ deals no damage. Its final step gives every ally
                                    // target ("味方 全体") a new HP_Keizoku_Kaifuku effect built with
                                    // that target.
                                    TimeSequenceActionChain action_chain_atack_damage = new TimeSequenceActionChain();
                                    action_chain_atack_damage.character = this;
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                                    {
                                        sub_mode = "";
                                        new Sound("data/sound/琴葉茜/デスマーチ_発動.wav", 1.5);
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_OwnerAction((character) =>
                                    {
                                        character.status.sub_mode_atack_timer = 100;
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Waite(30));
                                    // This case still plays the hit sound before its effect step,
                                    // even though no damage is dealt.
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                                    {
                                        new Sound("data/sound/戦闘／ダメージを受けた/A5_04105.WAV", 0.7);
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_TargetAction((characters) =>
                                    {
                                        foreach (var character in characters)
                                        {
                                            character.battle_effects.Add(new HP_Keizoku_Kaifuku(character));
                                        }
                                    }));
                                    TimeSequenceActionChain time_sequence_action_chain = new TimeSequenceActionChain();
                                    time_sequence_action_chain.character = this;
                                    // Cast wait 150.
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionBefore(this, 150, () =>
                                    {
                                        sub_mode = "詠唱中";
                                        new Sound("data/sound/琴葉茜/いくで.wav");
                                        new Sound("data/sound/琴葉茜/デスマーチ_詠唱.wav", 1, 1000);
                                    }));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "味方 全体", action_chain_atack_damage));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionAfter(this, 60));
                                    battle_scene.time_sequence_manager.action_chains.Add(time_sequence_action_chain);
                                }
                                break;

                            //マジックブースト
                            case "マジックブースト":
                                {

                                    // マジックブースト targets only the caster ("自身") and has no hit-sound
                                    // step, so its MagicBoost effect is added straight after the
                                    // 30 pause.
                                    TimeSequenceActionChain action_chain_atack_damage = new TimeSequenceActionChain();
                                    action_chain_atack_damage.character = this;
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                                    {
                                        sub_mode = "";
                                        new Sound("data/sound/琴葉茜/マジックブースト_発動.wav", 1.5);
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_OwnerAction((character) =>
                                    {
                                        character.status.sub_mode_atack_timer = 100;
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Waite(30));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_TargetAction((characters) =>
                                    {
                                        foreach (var character in characters)
                                        {
                                            character.battle_effects.Add(new MagicBoost(character));
                                        }
                                    }));
                                    TimeSequenceActionChain time_sequence_action_chain = new TimeSequenceActionChain();
                                    time_sequence_action_chain.character = this;
                                    // Cast wait 130; the post-wait stays at 60, as for the other
                                    // spells except ヒロイックドライブ.
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionBefore(this, 130, () =>
                                    {
                                        sub_mode = "詠唱中";
                                        new Sound("data/sound/琴葉茜/いくで.wav");
                                        new Sound("data/sound/琴葉茜/マジックブースト_詠唱.wav", 1, 1000);
                                    }));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "自身", action_chain_atack_damage));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionAfter(this, 60));
                                    battle_scene.time_sequence_manager.action_chains.Add(time_sequence_action_chain);
                                }
                                break;

                            //ヒロイックドライブ
                            case "ヒロイックドライブ":
                                {

                                    // Besides playing the voice, the first step moves three party
                                    // members, looked up by fixed keys in player_characters, to
                                    // indexes 0,2, 1,0 and 1,1 of this character's group. All
                                    // three keys must be present for the lookups to succeed.
                                    TimeSequenceActionChain action_chain_atack_damage = new TimeSequenceActionChain();
                                    action_chain_atack_damage.character = this;
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Action(() =>
                                    {
                                        sub_mode = "";
                                        new Sound("data/sound/琴葉茜/ヒロイックドライブ_発動.wav", 1.5);
                                        battle_scene.character_manager.player_characters["琴葉茜"].status.square = battle_scene.battle_stage.GetSquare(status.group, 0, 2);
                                        battle_scene.character_manager.player_characters["琴葉葵"].status.square = battle_scene.battle_stage.GetSquare(status.group, 1, 0);
                                        battle_scene.character_manager.player_characters["結月ゆかり"].status.square = battle_scene.battle_stage.GetSquare(status.group, 1, 1);
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_OwnerAction((character) =>
                                    {
                                        character.status.sub_mode_atack_timer = 100;
                                    }));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_Waite(30));
                                    action_chain_atack_damage.actions.Add(new TimeSequenceAction_TargetAction((characters) =>
                                    {
                                        foreach (var character in characters)
                                        {
                                            // Target spec "自身" means the HiroicDrive effect lands
                                            // on the caster. While it lasts, the basic attack's
                                            // waits fall to 20 and 20 and its voice lines change.
                                            character.battle_effects.Add(new HiroicDrive(character, battle_scene));
                                        }
                                    }));
                                    TimeSequenceActionChain time_sequence_action_chain = new TimeSequenceActionChain();
                                    time_sequence_action_chain.character = this;
                                    // Cast wait 160. The post-wait below is only 10, the shortest
                                    // recovery of any action in this class.
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionBefore(this, 160, () =>
                                    {
                                        sub_mode = "詠唱中";
                                        new Sound("data/sound/琴葉茜/いくで.wav");
                                        new Sound("data/sound/琴葉茜/ヒロイックドライブ_詠唱.wav", 1, 1000);
                                    }));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionDamage(battle_scene, this, "自身", action_chain_atack_damage));
                                    time_sequence_action_chain.actions.Add(new TimeSequenceAction_ActionAfter(this, 10));
                                    battle_scene.time_sequence_manager.action_chains.Add(time_sequence_action_chain);

                                }
                                break;
                            default:
                                break;
                        }


                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// ダメージ
        /// </summary>
        /// <param name="value">値</param>
        public override void EffectDamage(int value)
        {
            // The base class applies the damage. The voice clip, with second argument 0.5, then
            // plays on every call, whatever the value.
            base.EffectDamage(value);
            new Sound("data/sound/琴葉茜/いたっ.wav", 0.5);
        }
    }
}

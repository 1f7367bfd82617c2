/*
 * Runs one battle: each frame it applies knockouts and revivals, advances the timed action chains,
 * updates the characters, animates the score and picks the background music. When all three player
 * characters are at zero HP, it switches to the game-over screen. Characters are linked to action
 * chains through `chain.character` and to each other through `sequence_lock`. Two cleanup passes
 * run after the character updates in every `Update`: `LockSafeRelease` clears locks that no
 * running damage action holds, and `CheckTimeSequence` drops chains whose character is not in
 * `characters`. `Draw` paints the stage, then characters ordered by Y, then their UI, then the
 * cached score text.
 */
using System;
using System.Collections.Generic;
using OpenTK.Graphics.OpenGL;
using System.Drawing;

namespace Prireto.Game.Scene
{
    public class BattleScene : SceneBase
    {
        public bool is_status_view=false;
        /// <summary>
        /// While true, every `Update` deals 9999 damage to each "味方" character. The constructor
        /// resets it, and `GameOverScene` reads it to pick a shorter message.
        /// </summary>
        public static bool is_pettanko = false;//デバッグ用
        public Character.CharacterManager character_manager;
        public BattleStage.BattleStage battle_stage;
        public Character.EnemyGenerator enemy_generator;
        public TimeSequenceManager time_sequence_manager;
        /// <summary>
        /// The list that is updated, drawn, checked for knockouts and used by `CheckTimeSequence`
        /// to decide which chains may stay.
        /// </summary>
        public  List<Character.CharacterBase> characters = new List<Character.CharacterBase>();

        /// <summary>
        /// `Update` reads the two flags every frame and turns them into a target `state`. The `bgm`
        /// sound is only rebuilt when that target differs from the current `state`.
        /// </summary>
        public BGMFlag bgm_flag=new BGMFlag();
        public class BGMFlag
        {
            public enum BGMState
            {
                None,
                Battle_Nomal,
                Battle_HiroicDrive_Akane,
            }
            /// <summary>
            /// Starts at `None`, the enum default.
            /// </summary>
            public BGMState state;
            public bool is_battle_mode = true;
            public bool is_hiroic_drive_akane=false;


        }
        /// <summary>
        /// `score` is the real value. `score_draw_now` is the number on screen, and it climbs
        /// toward `score` over several frames.
        /// </summary>
        int score = 0;
        int score_draw_now;
        /// <summary>
        /// Rendered score text cached between frames. Setting it to null makes the next `Draw`
        /// rebuild it from `score_draw_now`.
        /// </summary>
        DrawString score_message;
        Sound bgm;
        public BattleScene()
        {
            is_pettanko = false;

            // The managers are created before the characters, because each character is handed
            // this scene and the managers are reached through it.
            character_manager = new Character.CharacterManager(this);
            battle_stage = new BattleStage.BattleStage(this);
            time_sequence_manager = new TimeSequenceManager();
            enemy_generator = new Character.EnemyGenerator(this);

            var akanechan = new Character.Player.Akanechan(this);
                characters.Add(akanechan);
                // The display-name key is what `Action` uses to route a command to this character.
                character_manager.player_characters.Add("琴葉茜", akanechan);
            var yukarisan = new Character.Player.Yukarisan(this);
                characters.Add(yukarisan);
                character_manager.player_characters.Add("結月ゆかり", yukarisan);
            var aoichan = new Character.Player.Aoichan(this);
                characters.Add(aoichan);
                character_manager.player_characters.Add("琴葉葵", aoichan);

            bgm = new Sound("data/sound/BGM/Ariadne-Battle_loop.wav",0.15 ,0, true);

            // Resets the score to 0, which also clears `score_message`.
            SetScore(0);
        }
        public override void Update()
        {
            // Debug knockout; it runs before the knockout handling below, so those characters go
            // down in this same frame.
            if (is_pettanko)
            {
                foreach(var tar in characters)
                {
                    if (tar.status.group == "味方")
                    {
                        tar.EffectDamage(9999);
                    }
                }
            }

            time_sequence_manager.Update();
            enemy_generator.Update();


            foreach (var chara in characters)
            {
                if (chara.status.group == "味方")
                {
                    // Handles the first frame at zero HP; the mode check keeps this block from
                    // repeating on later frames.
                    if (chara.status.hp == 0 && chara.status.main_mode != "戦闘不能")
                    {
                        // Chains are collected first and removed in a second loop, because
                        // removing from a `List` during a `foreach` over it throws
                        // `InvalidOperationException`.
                        var ac_chains = new List<TimeSequenceActionChain>();
                        chara.SetMode("戦闘不能", 0, 0);
                        foreach (TimeSequenceActionChain chain in time_sequence_manager.action_chains)
                        {
                            if (chain.character == chara)
                            {
                                ac_chains.Add(chain);
                            }
                        }
                        foreach (TimeSequenceActionChain chain in ac_chains)
                        {
                            chain.Dispose();
                            time_sequence_manager.action_chains.Remove(chain);
                        }
                        // A downed character keeps no battle effects.
                        chara.battle_effects.Clear();


                        //追加の効果音
                        if (chara is Character.Player.Akanechan)
                        {
                            new Sound("data/sound/琴葉茜/あーあーあーあーあー.wav", 1);
                        }
                        else if (chara is Character.Player.Aoichan)
                        {
                            new Sound("data/sound/琴葉葵/あーあーあーあーあー.wav", 1);
                        }
                        else if (chara is Character.Player.Yukarisan)
                        {
                            new Sound("data/sound/結月ゆかり/あーあーあーあーあー.wav", 1);
                        }
                    }
                    // Revival: a character still marked "戦闘不能" whose HP rose above 0 goes back to
                    // "入力待ち".
                    if (chara.status.hp > 0 && chara.status.main_mode == "戦闘不能")
                    {
                        chara.SetMode("入力待ち", 0, 0);
                    }
                }
            }
            foreach (var chara in characters)
            {
                chara.Update();
            }


            //スコア計算

            if (score_draw_now != score)
            {
                // Step size depends on the remaining gap. For example, with `score` 250 and 0
                // shown, the display gains 13 per frame until the gap is 100 or less, then 3 per
                // frame until it is 10 or less, then 1.
                int score_dif = score - score_draw_now;
                if (score_dif > 100)
                {
                    score_draw_now += 13;
                }
                else if (score_dif > 10)
                {
                    score_draw_now += 3;
                }
                else
                {
                    score_draw_now += 1;
                }
                // This clamp also handles a lowered score. The gap is negative, so the `else` adds
                // 1, the displayed value overshoots, and it snaps down to `score`.
                if (score_draw_now > score)
                {
                    score_draw_now = score;
                }
                // Any change to the displayed number forces `Draw` to render the text again.
                score_message = null;
            }



            //味方勢全滅
            int member_down_count = 0;
            foreach (var chara in characters)
            {
                if (chara.status.hp == 0 && chara.status.group == "味方")
                {
                    member_down_count += 1;
                }
            }
            // Three matches the number of player characters added in the constructor. The check
            // repeats every frame while they stay down.
            if (member_down_count == 3)
            {
                Prireto.prireto.game_app.scene_manager.NextScene(new Scene.GameOverScene(score));
            }

            {

            //BGM切り替え
            BGMFlag.BGMState bgm_new = bgm_flag.state;
            // `is_hiroic_drive_akane` is checked second, so it wins when both flags are true. If
            // neither flag is set, the current state is kept.
            if (bgm_flag.is_battle_mode)
            { 
                bgm_new = BGMFlag.BGMState.Battle_Nomal;
            }
            if (bgm_flag.is_hiroic_drive_akane)
            { 
                bgm_new = BGMFlag.BGMState.Battle_HiroicDrive_Akane;

            }
            // On the first `Update`, the state moves from `None` to `Battle_Nomal`. That disposes
            // the sound created in the constructor and starts the same track again.
            if (bgm_new != bgm_flag.state)
            {
                bgm_flag.state = bgm_new;
                bgm.Dispose();
                switch (bgm_flag.state)
                {
                    case BGMFlag.BGMState.Battle_Nomal:
                        bgm = new Sound("data/sound/BGM/Ariadne-Battle_loop.wav", 0.15, 0, true);
                        break;
                    case BGMFlag.BGMState.Battle_HiroicDrive_Akane:
                        bgm = new Sound("data/sound/BGM/battle-arms_loop.wav", 0.15, 0, true);
                        break;
                }
            }
            }

            // Both cleanup passes run after the chains and characters have updated, so they see
            // this frame's final locks and chain list.
            LockSafeRelease();
            CheckTimeSequence();
        }
        /// <summary>
        /// The stage is drawn first. All character bodies come next, then all UI in a second pass,
        /// so no body covers another character's UI.
        /// </summary>
        public override void Draw()
        {
            battle_stage.DrawStage();
            var sorted_characters = new List<Character.CharacterBase>();
            foreach(var chara in characters)
            {
                // Insertion sort by `rect.Y`, largest first. Each character goes before the first
                // entry with a smaller Y. For example, Y values 100, 300, 200 give the list [300,
                // 200, 100], so characters with smaller Y are drawn later, on top.
                int add_key = chara.status.square.rect.Y;
                int index = 0;
                foreach(var c_chara in sorted_characters)
                {
                    if(chara != c_chara)
                    {
                        int comp_key = c_chara.status.square.rect.Y;
                        if (add_key > comp_key)
                        {
                            break;
                        }
                        else
                        {
                            index++;
                        }
                    }
                }
                sorted_characters.Insert(index, chara);
            }

            foreach (var chara in sorted_characters)
            {
                chara.Draw();
            }
            foreach(var chara in sorted_characters)
            {
                chara.DrawUI();
            }

            //スコア描画
            if (score_message == null)
            {
                // Pads to five digits. For example, 42 is drawn as "SCORE:00042".
                score_message = new DrawString($@"SCORE:{string.Format("{0:00000}", score_draw_now)}", Prireto.prireto.game_app.font_family, FontStyle.Bold, 18f,
                    new SolidBrush(Color.FromArgb(255, 255, 255, 255)), new Pen(Color.FromArgb(255, 000, 000, 000), 2));
            }
            score_message.Draw(330, -300);
        }

        public override void Dispose()
        {
            bgm.Dispose();
        }
        /// <summary>
        /// Only `score` changes here; `Update` then moves `score_draw_now` toward it frame by
        /// frame.
        /// </summary>
        public void AddScore(int point)
        {
            score += point;
            score_message = null;
        }
        public void SetScore(int point)
        {
            score = point;
            score_message = null;
        }
        /// <summary>
        /// Static entry point for sending a command to a player character by its display-name key.
        /// `GetTargetScene` returns a pending scene if there is one, so commands go nowhere while a
        /// switch away from battle is queued.
        /// </summary>
        public static void Action(string character_name, string command)
        {
            if (!(Prireto.prireto.game_app.scene_manager.GetTargetScene() is BattleScene scene))
            {
                return;
            }
            scene.character_manager.player_characters[character_name].Action(command);
        }
        /// <summary>
        /// Builds two sets. The first holds characters that have a lock; the second holds owners
        /// and targets of damage actions now in the `Action` step. Any locked character missing
        /// from the second set has its lock cleared, so a lock only survives while a running damage
        /// action covers it.
        /// </summary>
        void LockSafeRelease()
        {
            List<Character.CharacterBase> charas_lock = new List<Character.CharacterBase>();
            List<Character.CharacterBase> charas_lock_reserve = new List<Character.CharacterBase>();
            foreach (var chara in characters)
            {
                if (chara.sequence_lock != null)
                {
                    charas_lock.Add(chara);
                }
            }
            foreach(var ac_chain in time_sequence_manager.action_chains)
            {
                var target_action = ac_chain.GetTargetAction();
                if (target_action != null )
                {
                    if (target_action is TimeSequenceAction_ActionDamage tsc_action_damage && tsc_action_damage.step == TimeSequenceAction_ActionDamage.Step.Action)
                    {
                        // The owner is added once, and targets equal to the owner are skipped, so
                        // each covered character appears once per action.
                        charas_lock_reserve.Add(tsc_action_damage.character);
                        foreach (var tar in tsc_action_damage.targets)
                        {
                            if (tsc_action_damage.character != tar)
                            {
                                charas_lock_reserve.Add(tar);
                            }
                        }
                    }
                }
            }

            foreach (var cl_chara in charas_lock)
            {
                Console.WriteLine($"release? {cl_chara.GetHashCode()}");
                bool is_stale = true;
                foreach (var cl_chara_re in charas_lock_reserve)
                {
                    if (cl_chara == cl_chara_re)
                    {
                        is_stale = false;
                    }
                }
                if (is_stale)
                {
                    Console.WriteLine($"err lock release {cl_chara.status.group} ({cl_chara.status.square.pos.X},{cl_chara.status.square.pos.Y}) {cl_chara.sequence_lock.GetHashCode()}");
                    cl_chara.sequence_lock = null;
                }
            }
        }

        /// <summary>
        /// Counts set locks and compares them with the count that running damage actions would
        /// explain. This is the same rule `LockSafeRelease` applies, but it only reports a
        /// mismatch.
        /// </summary>
        void DebugLog()
        {
            Console.WriteLine("DebugLog start ----");

            int lock_count = 0;
            foreach (var chara in characters)
            {
                if (chara.sequence_lock != null)
                {
                    lock_count++;
                    Console.WriteLine($"lock {chara.status.group} ({chara.status.square.pos.X},{chara.status.square.pos.Y}) {chara.sequence_lock.GetHashCode()}");
                }
            }

            int double_lock_count = 0;
            foreach (var ac_chain in time_sequence_manager.action_chains)
            {
                var target_action = ac_chain.GetTargetAction();
                if (target_action != null)
                {
                    if (target_action is TimeSequenceAction_ActionDamage tsc_action_damage && tsc_action_damage.step == TimeSequenceAction_ActionDamage.Step.Action)
                    {
                        double_lock_count++;
                        foreach (var tar in tsc_action_damage.targets)
                        {
                            if (tsc_action_damage.character != tar)
                            {
                                double_lock_count++;
                            }
                        }
                    }
                }
            }
            if (double_lock_count != lock_count)
            {
                Console.WriteLine("Err : LockCountErr");
            }
            Console.WriteLine($"lock count {lock_count} {double_lock_count}");

            Console.WriteLine("DebugLog end   ----");
        }
        /// <summary>
        /// Drops chains whose character is no longer in `characters`, one chain per pass. Each pass
        /// starts the scan over, because removing inside the `foreach` would invalidate the
        /// enumerator.
        /// </summary>
        void CheckTimeSequence()
        {
            TimeSequenceActionChain remove_chain;
            while (true)
            {
                remove_chain = null;
                bool is_remove = false;

                foreach (var chain in time_sequence_manager.action_chains)
                {
                    bool is_exsist = false;
                    foreach (var chara in characters)
                    {
                        if (chain.character == chara)
                        {
                            is_exsist = true;
                            break;
                        }
                    }
                    if (!is_exsist)
                    {
                        remove_chain = chain;
                        is_remove = true;
                        break;
                    }
                }
                // When no chain was found, `remove_chain` is null and `Remove` just returns false;
                // the loop then ends on the next check.
                time_sequence_manager.action_chains.Remove(remove_chain);
                if (!is_remove)
                {
                    break;
                }
            }
        }
    }
}

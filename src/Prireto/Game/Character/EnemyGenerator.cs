/*
 * Spawns, upgrades and removes enemies in the battle scene. Update is the per-tick driver. It
 * starts a death countdown for enemies at zero hp, deletes them once dead_wait_timer reads 0,
 * refills the field with a burst wave when no enemies remain, and after enough ticks spawns or
 * upgrades one enemy in the front two columns. Bursts step through a fixed list of six-slot
 * patterns, and each completed pass raises a rank that swaps in stronger enemy kinds. Every
 * addition to or removal from battle_scene.characters here happens while holding
 * prireto.game_app.draw_lock.
 */
using static Prireto.Prireto;
using Prireto.Game.Character.Enemy;
using Prireto.Game.Scene;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prireto.Game.Character
{
    public class EnemyGenerator
    {
        private static readonly bool DEBUG = false;
        /// <summary>
        /// One wave pattern: six flags, one per spawn slot, where any nonzero value spawns an enemy
        /// in that slot. The array passed in replaces the six-element initializer; Burst reads
        /// indexes 0..5 of it.
        /// </summary>
        private class BurstGenerate
        {
            public int[] set = new int[6];
            public BurstGenerate(int[]set)
            {
                this.set = set;
            }
        }
        protected BattleScene battle_scene;
        private List<BurstGenerate> burst_generates = new List<BurstGenerate>();
        /// <summary>
        /// Ticks between single spawns. Update fires when add_counter exceeds it, so on the 1201st
        /// tick after a reset.
        /// </summary>
        private readonly int ADD_COUNTER_MAX = 1200;
        /// <summary>
        /// Counts completed passes through burst_generates. Burst maps it to stronger enemy kinds,
        /// and it never goes back down.
        /// </summary>
        private int burst_generate_rank;
        /// <summary>
        /// Ticks since the last spawn, upgrade or refill burst.
        /// </summary>
        private int add_counter = 0;
        /// <summary>
        /// Index of the pattern GetBurstGenerate returns next.
        /// </summary>
        private int burst_generate_counter;

        /// <summary>
        /// Registers nine patterns holding 1, 2, 3, 3, 4, 5, 4, 5 and 6 enemies, then runs the
        /// first burst at once without adding score.
        /// </summary>
        public EnemyGenerator(BattleScene battle_scene)
        {
            this.battle_scene = battle_scene;
            burst_generates.Add(new BurstGenerate(new int[] { 0, 0, 0, 1, 0, 0 }));
            burst_generates.Add(new BurstGenerate(new int[] { 0, 1, 0, 0, 0, 1 }));
            burst_generates.Add(new BurstGenerate(new int[] { 0, 1, 1, 0, 0, 1 }));
            burst_generates.Add(new BurstGenerate(new int[] { 1, 0, 0, 1, 1, 0 }));
            burst_generates.Add(new BurstGenerate(new int[] { 0, 1, 1, 1, 0, 1 }));
            burst_generates.Add(new BurstGenerate(new int[] { 1, 1, 0, 1, 1, 1 }));
            burst_generates.Add(new BurstGenerate(new int[] { 1, 0, 1, 1, 1, 0 }));
            burst_generates.Add(new BurstGenerate(new int[] { 1, 1, 1, 0, 1, 1 }));
            burst_generates.Add(new BurstGenerate(new int[] { 1, 1, 1, 1, 1, 1 }));
            Burst();
        }

        /// <summary>
        /// Resolves the character's square from the stage using its own group and (x, y), then adds
        /// it to the scene under draw_lock.
        /// </summary>
        public void Generate(CharacterBase character, int x, int y)
        {
            character.status.square = battle_scene.battle_stage.GetSquare(character.status.group, x, y);
            lock (prireto.game_app.draw_lock)
            {
                battle_scene.characters.Add(character);
            }
        }

        /// <summary>
        /// Maps an enemy key to a new instance with its matching texture; an unknown key spawns
        /// nothing.
        /// </summary>
        private void GenerateEx(string key, int x, int y)
        {
            switch (key)
            {
                case "ゴブリンLv1":
                    this.Generate(new GobrinLv1(battle_scene, prireto.game_app.textures.gobrin_lv1_texture), x, y);
                    break;
                case "ゴブリンLv2":
                    this.Generate(new GobrinLv2(battle_scene, prireto.game_app.textures.gobrin_lv2_texture), x, y);
                    break;
                case "ゴブリンLv3":
                    this.Generate(new GobrinLv3(battle_scene, prireto.game_app.textures.gobrin_lv3_texture), x, y);
                    break;
                case "キノコLv1":
                    this.Generate(new KinokoLv1(battle_scene, prireto.game_app.textures.kinoko_lv1_texture), x, y);
                    break;
                case "キノコLv2":
                    this.Generate(new KinokoLv2(battle_scene, prireto.game_app.textures.kinoko_lv2_texture), x, y);
                    break;
                case "キノコLv3":
                    this.Generate(new KinokoLv3(battle_scene, prireto.game_app.textures.kinoko_lv3_texture), x, y);
                    break;
            }
        }

        public void Update()
        {
            List<CharacterBase> remove_character_list = new List<CharacterBase>();
            List<TimeSequenceActionChain> remove_chain_list = new List<TimeSequenceActionChain>();
            // Handles enemies whose hp is exactly 0 and whose sequence_lock is null. The first
            // such tick adds the score once, sets dead_wait_timer to 30, plays the fall sound and
            // marks the enemy's action chains. A later tick that finds dead_wait_timer at 0 marks
            // the enemy for removal. Update never lowers dead_wait_timer itself.
            foreach (CharacterBase character in battle_scene.characters)
            {
                if (character.status.group == "敵")
                {
                    if (character.status.hp == 0 && character.sequence_lock == null)
                    {
                        if (character.status.dead_wait_timer < 0)
                        {
                            battle_scene.AddScore(character.status.score);
                            character.status.dead_wait_timer = 30;
                            new Sound("data/sound/戦闘／倒れる音/A5_10316.WAV", 0.7);
                            foreach (TimeSequenceActionChain chain in battle_scene.time_sequence_manager.action_chains)
                            {
                                if (chain.character == character)
                                {
                                    remove_chain_list.Add(chain);
                                }
                            }
                        }
                        else if(character.status.dead_wait_timer == 0)
                        {
                            remove_character_list.Add(character);
                        }
                    }
                }
            }
            // Removals are collected first and applied after the loops, so that neither collection
            // changes while foreach is walking it.
            lock (prireto.game_app.draw_lock)
            {
                foreach (CharacterBase character in remove_character_list)
                {
                    battle_scene.characters.Remove(character);
                }
            }
            foreach (TimeSequenceActionChain chain in remove_chain_list)
            {
                chain.Dispose();
                battle_scene.time_sequence_manager.action_chains.Remove(chain);
            }
            // The counter advances before the empty-field check, so a refill burst resets it and
            // the spawn test below cannot fire on the same tick. GetEnemyNum still counts dying
            // enemies, so the refill waits until the last of them has been removed.
            add_counter++;
            if (GetEnemyNum() == 0)
            {
                battle_scene.AddScore(100);
                this.Burst(true);
                add_counter = 0;
            }
            if (add_counter > ADD_COUNTER_MAX)
            {
                // x is 0..1 and y is 0..2, so they cover the front two columns and three rows.
                int x = prireto.random.Next(2);
                int y = prireto.random.Next(3);
                lock (prireto.game_app.draw_lock)
                {
                    // An enemy already at (x, y) is upgraded in place instead of a new one being
                    // added: GobrinLv1 becomes GobrinLv2, GobrinLv2 becomes GobrinLv3, and the
                    // Kinoko line works the same way. A Lv3 enemy or any other kind is left alone,
                    // but the counter still resets, so that tick's spawn is used up.
                    CharacterBase exist_chara = GetEnemyByMapPosition(x, y);
                    if (exist_chara != null)
                    {
                        // A busy or dying enemy blocks the spawn. The counter is not reset, so it
                        // retries on the next tick.
                        if(exist_chara.sequence_lock != null || exist_chara.status.hp == 0)
                        {
                            return;
                        }
                        if (exist_chara is GobrinLv1)
                        {
                            RemoveEnemy(exist_chara);
                            this.GenerateEx("ゴブリンLv2", x, y);
                        }
                        else if (exist_chara is GobrinLv2)
                        {
                            RemoveEnemy(exist_chara);
                            this.GenerateEx("ゴブリンLv3", x, y);
                        }
                        else if (exist_chara is KinokoLv1)
                        {
                            RemoveEnemy(exist_chara);
                            this.GenerateEx("キノコLv2", x, y);
                        }
                        else if (exist_chara is KinokoLv2)
                        {
                            RemoveEnemy(exist_chara);
                            this.GenerateEx("キノコLv3", x, y);
                        }
                        add_counter = 0;
                        return;
                    }
                    // Next(100) gives 0..99, so 60 of the 100 values pick "ゴブリンLv1" and the other
                    // 40 pick "キノコLv1".
                    if (prireto.random.Next(100) < 60)
                    {
                        this.GenerateEx("ゴブリンLv1", x, y);
                    }
                    else
                    {
                        this.GenerateEx("キノコLv1", x, y);
                    }
                    add_counter = 0;
                }
            }
        }

        /// <summary>
        /// Collects c's chains before removing them, so action_chains is not changed while it is
        /// being enumerated; then removes c from the scene. Update calls this only while holding
        /// draw_lock.
        /// </summary>
        private void RemoveEnemy(CharacterBase c)
        {
            List<TimeSequenceActionChain> remove_chain_list = new List<TimeSequenceActionChain>();
            foreach (TimeSequenceActionChain chain in battle_scene.time_sequence_manager.action_chains)
            {
                if (chain.character == c)
                {
                    remove_chain_list.Add(chain);
                }
            }
            foreach (TimeSequenceActionChain chain in remove_chain_list)
            {
                battle_scene.time_sequence_manager.action_chains.Remove(chain);
            }
            battle_scene.characters.Remove(c);
        }

        /// <summary>
        /// Counts every "敵" character still in the list, including those in their death countdown.
        /// </summary>
        public int GetEnemyNum()
        {
            int result = 0;
            foreach (CharacterBase character in battle_scene.characters)
            {
                if (character.status.group == "敵")
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first enemy in list order at (x, y), dying ones included, or null when there
        /// is none.
        /// </summary>
        public CharacterBase GetEnemyByMapPosition(int x, int y)
        {
            foreach (CharacterBase character in battle_scene.characters)
            {
                if (character.status.group == "敵")
                {
                    if (character.status.square.pos.X == x)
                    {
                        if (character.status.square.pos.Y == y)
                        {
                            return character;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the current pattern, then advances the index. When the index passes the last of
        /// the nine patterns, it wraps to 0 and burst_generate_rank rises, so the rank changes once
        /// every nine bursts.
        /// </summary>
        private BurstGenerate GetBurstGenerate()
        {
            BurstGenerate result = burst_generates[burst_generate_counter];
            burst_generate_counter++;
            if(burst_generate_counter >= burst_generates.Count())
            {
                burst_generate_counter = 0;
                burst_generate_rank++;
            }
            return result;
        }

        private void Burst(bool score_add = false)
        {
            // GenerateEx reaches Generate, which takes draw_lock again; a C# lock is reentrant on
            // the same thread, so the nested lock does not block.
            lock (prireto.game_app.draw_lock)
            {
                BurstGenerate burst_generate = GetBurstGenerate();
                string enemy_type1 = "ゴブリンLv1";
                string enemy_type2 = "キノコLv1";
                // Rank is read after GetBurstGenerate, so the burst that wraps the index already
                // uses the new rank. For example, the ninth burst, the all-ones pattern, raises
                // the rank from 0 to 1 and spawns "ゴブリンLv2" in column 0. Rank 7 and above use both
                // Lv3 kinds.
                switch (burst_generate_rank)
                {
                    case 1:
                        enemy_type1 = "ゴブリンLv2";
                        break;
                    case 2:
                        enemy_type2 = "キノコLv2";
                        break;
                    case 3:
                        enemy_type1 = "ゴブリンLv2";
                        enemy_type2 = "キノコLv2";
                        break;
                    case 4:
                        enemy_type1 = "ゴブリンLv3";
                        break;
                    case 5:
                        enemy_type1 = "ゴブリンLv3";
                        enemy_type2 = "キノコLv2";
                        break;
                    case 6:
                        enemy_type1 = "ゴブリンLv2";
                        enemy_type2 = "キノコLv3";
                        break;
                    case 0:
                        break;
                    default:
                        enemy_type1 = "ゴブリンLv3";
                        enemy_type2 = "キノコLv3";
                        break;
                }
                // Slot to cell: x = 1 - slot % 2 and y = slot / 2. Slots 0, 2 and 4 are column 1,
                // rows 0..2, and slots 1, 3 and 5 are column 0, rows 0..2. Column 0 gets
                // enemy_type1 and column 1 gets enemy_type2. The first pattern, flagged only at
                // slot 3, spawns one enemy_type1 at (0, 1).
                for (int slot = 0; slot < 6; slot++)
                {
                    int x = (1 - (slot % 2));
                    int y = slot / 2;
                    if (burst_generate.set[slot] != 0)
                    {
                        if (x == 0)
                        {
                            GenerateEx(enemy_type1, x, y);
                        }
                        else
                        {
                            GenerateEx(enemy_type2, x, y);
                        }
                        // Refill bursts add 10 per spawned enemy, on top of the 100 that Update
                        // adds.
                        if (score_add)
                        {
                            battle_scene.AddScore(10);
                        }
                    }
                }
            }

        }
    }
}

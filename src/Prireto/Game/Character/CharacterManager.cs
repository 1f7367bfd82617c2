/*
 * Picks target characters in the battle scene for an acting character, standard, according to a
 * target-kind string. GetCharacters reads battle_scene.characters. For single-target kinds it
 * first asks battle_scene.battle_stage for a stage-chosen point or ally, and otherwise falls back
 * to a weighted random pick. Every result then passes through one shared filter that drops
 * characters whose dead_wait_timer is zero or more. Sides are told apart only by the status.group
 * strings "味方" and "敵", so the opponent kinds and the random ally pick match nothing for a
 * standard in any other group.
 */
using static Prireto.Prireto;
using Prireto.Game.Scene;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Prireto.Game.Character
{
    public class CharacterManager
    {
        /// <summary>
        /// Scene whose characters list is the pool every target kind searches, and whose
        /// battle_stage supplies the stage-chosen targets.
        /// </summary>
        protected BattleScene battle_scene;
        public Dictionary<string, CharacterBase> player_characters = new Dictionary<string, CharacterBase>();

        public CharacterManager(BattleScene battle_scene)
        {
            this.battle_scene = battle_scene;
        }

        /// <summary>
        /// Returns the targets for standard according to the kind named in type; an unmatched type
        /// leaves the list empty. The loop after the switch drops any character whose
        /// dead_wait_timer is zero or more, so characters in their death countdown are never
        /// returned. A null entry from a failed random pick is kept, so the single-target kinds can
        /// return a list holding one null.
        /// </summary>
        public List<CharacterBase> GetCharacters(CharacterBase standard, string type)
        {
            List<CharacterBase> rtn = new List<CharacterBase>();
            switch (type)
            {
                // Every character on both sides, standard included. Only the final dead_wait_timer
                // filter narrows this.
                case "全体":
                    foreach (CharacterBase character in battle_scene.characters)
                    {
                        rtn.Add(character);
                    }
                    break;
                // Opponents of standard whose main_mode is not "戦闘不能". A standard whose group is
                // neither "味方" nor "敵" gets nothing here.
                case "敵 全体":
                    foreach (CharacterBase character in battle_scene.characters)
                    {
                        if (character.status.main_mode != "戦闘不能")
                        {
                            if (standard.status.group == "味方")
                            {
                                if (character.status.group == "敵")
                                {
                                    rtn.Add(character);
                                }
                            }
                            else if (standard.status.group == "敵")
                            {
                                if (character.status.group == "味方")
                                {
                                    rtn.Add(character);
                                }
                            }
                        }

                    }
                    break;
                // Prefers the point the stage marks, then falls back to a weighted random pick.
                // The point is fetched only for a "味方" standard. For anyone else it stays at (-1,
                // -1), which fails the X >= 0 test, so enemy-side actors always use the random
                // pick.
                case "敵 単体":
                    {
                        // Candidates keyed by their random score. Keys must be unique, so when two
                        // candidates draw the same score the later one in list order is skipped.
                        Dictionary<int, CharacterBase> rand_chara_list = new Dictionary<int, CharacterBase>();
                        Point hit_target_point = new Point(-1, -1);
                        if (standard.status.group == "味方")
                        {
                            hit_target_point = battle_scene.battle_stage.GetEnemyTargetPoint();
                        }
                        bool is_known_target = false;
                        Console.WriteLine($"{standard.status.group} ({hit_target_point.X},{hit_target_point.Y})");
                        if (hit_target_point.X >= 0)
                        {
                            Console.WriteLine("in");
                            if (hit_target_point.X == 0)
                            {
                                Console.WriteLine("a");
                                is_known_target = true;
                                CharacterBase character = null;
                                // Scans every character without breaking, so if several living
                                // opponents share the point, the last one in list order wins. A
                                // point with no living opponent leaves character null and hands
                                // over to the random pick.
                                foreach (CharacterBase chara in battle_scene.characters)
                                {
                                    if (chara.status.group != standard.status.group)
                                    {
                                        if (chara.status.square.pos.X == hit_target_point.X)
                                        {
                                            if (chara.status.square.pos.Y == hit_target_point.Y)
                                            {
                                                if (chara.status.hp > 0)
                                                {
                                                    character = chara;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (character != null)
                                {
                                    rtn.Add(character);
                                    is_known_target = true;
                                }
                                else
                                {
                                    is_known_target = false;
                                }
                            }
                            else
                            {
                                Console.WriteLine("b");
                                // A point outside column 0 is honoured only when column 0 holds no
                                // opponent at all and a living one stands on the point. Any
                                // opponent in column 0, alive or not, sends this to the random
                                // pick. This means front-column enemies have to go first.
                                bool left_empty = true;
                                CharacterBase left_chara = null;
                                // The loop stops at the first column-0 opponent, so a match
                                // already stored in left_chara is thrown away by the left_empty
                                // test.
                                foreach (CharacterBase chara in battle_scene.characters)
                                {
                                    if (chara.status.square.pos.X == 0 && chara.status.group != standard.status.group)
                                    {
                                        left_empty = false;
                                        break;
                                    }
                                    else if (chara.status.group != standard.status.group && chara.status.square.pos.X == hit_target_point.X && chara.status.square.pos.Y == hit_target_point.Y && chara.status.hp > 0)
                                    {
                                        left_chara = chara;
                                    }
                                }
                                if (left_empty && left_chara != null)
                                {
                                    rtn.Add(left_chara);
                                    is_known_target = true;
                                }
                                else
                                {
                                    is_known_target = false;
                                }
                            }
                        }
                        // Random fallback. Each eligible opponent gets a score of 0..49 from
                        // Next(50), plus 100 when it stands in column 0, and the highest score
                        // wins. For example, a column-0 enemy drawing 7 scores 107 and beats a
                        // back enemy drawing 49. A front-column opponent therefore always wins
                        // when one qualifies.
                        if (is_known_target == false)
                        {
                            foreach (CharacterBase character in battle_scene.characters)
                            {
                                int rand_value = prireto.random.Next(50);
                                if (character.status.square.pos.X == 0)
                                {
                                    rand_value += 100;
                                }
                                // A character qualifies only when its dead_wait_timer is below 0
                                // and its main_mode is not "戦闘不能", so dying and incapacitated
                                // characters are never candidates.
                                if (character.status.dead_wait_timer < 0 && character.status.main_mode != "戦闘不能")
                                {
                                    if (standard.status.group == "味方")
                                    {
                                        if (character.status.group == "敵")
                                        {
                                            if (!rand_chara_list.ContainsKey(rand_value))
                                            {
                                                rand_chara_list.Add(rand_value, character);
                                            }
                                        }
                                    }
                                    else if (standard.status.group == "敵")
                                    {
                                        if (character.status.group == "味方")
                                        {
                                            if (!rand_chara_list.ContainsKey(rand_value))
                                            {
                                                rand_chara_list.Add(rand_value, character);
                                            }
                                        }
                                    }
                                }
                            }
                            // rand_max starts at -1 so that even a score of 0 can win. With no
                            // candidates, rand_max_chara stays null and null is added to the
                            // result.
                            CharacterBase rand_max_chara = null;
                            int rand_max = -1;
                            foreach (KeyValuePair<int, CharacterBase> pair in rand_chara_list)
                            {
                                if (pair.Key > rand_max)
                                {
                                    rand_max_chara = pair.Value;
                                    rand_max = pair.Key;
                                }
                            }
                            rtn.Add(rand_max_chara);
                        }
                        break;
                    }
                // Works like "敵 単体", except that the stage point is honoured in any column; column
                // 0 does not have to be clear of opponents.
                case "敵 単体 直接":
                    {
                        Dictionary<int, CharacterBase> rand_chara_list = new Dictionary<int, CharacterBase>();
                        Point hit_target_point = new Point(-1, -1);
                        if (standard.status.group == "味方")
                        {
                            hit_target_point = battle_scene.battle_stage.GetEnemyTargetPoint();
                        }
                        bool is_known_target = false;
                        Console.WriteLine($"{standard.status.group} ({hit_target_point.X},{hit_target_point.Y})");
                        if (hit_target_point.X >= 0)
                        {
                            Console.WriteLine("a");
                            is_known_target = true;
                            CharacterBase character = null;
                            foreach (CharacterBase chara in battle_scene.characters)
                            {
                                if (chara.status.group != standard.status.group)
                                {
                                    if (chara.status.square.pos.X == hit_target_point.X)
                                    {
                                        if (chara.status.square.pos.Y == hit_target_point.Y)
                                        {
                                            if (chara.status.hp > 0)
                                            {
                                                character = chara;
                                            }
                                        }
                                    }
                                }
                            }
                            if (character != null)
                            {
                                rtn.Add(character);
                                is_known_target = true;
                            }
                            else
                            {
                                is_known_target = false;
                            }
                        }
                        // The same weighted draw as in "敵 単体": column-0 opponents score 100..149
                        // and every other opponent scores 0..49.
                        if (is_known_target == false)
                        {
                            foreach (CharacterBase character in battle_scene.characters)
                            {
                                int rand_value = prireto.random.Next(50);
                                if (character.status.square.pos.X == 0)
                                {
                                    rand_value += 100;
                                }
                                if (character.status.dead_wait_timer < 0 && character.status.main_mode != "戦闘不能")
                                {
                                    if (standard.status.group == "味方")
                                    {
                                        if (character.status.group == "敵")
                                        {
                                            if (!rand_chara_list.ContainsKey(rand_value))
                                            {
                                                rand_chara_list.Add(rand_value, character);
                                            }
                                        }
                                    }
                                    else if (standard.status.group == "敵")
                                    {
                                        if (character.status.group == "味方")
                                        {
                                            if (!rand_chara_list.ContainsKey(rand_value))
                                            {
                                                rand_chara_list.Add(rand_value, character);
                                            }
                                        }
                                    }
                                }
                            }
                            CharacterBase rand_max_chara = null;
                            int rand_max = -1;
                            foreach (KeyValuePair<int, CharacterBase> pair in rand_chara_list)
                            {
                                if (pair.Key > rand_max)
                                {
                                    rand_max_chara = pair.Value;
                                    rand_max = pair.Key;
                                }
                            }
                            rtn.Add(rand_max_chara);
                        }
                        break;
                    }
                case "味方 単体":
                    {
                        // The stage's ally target is used only when standard is on the player side.
                        CharacterBase hit_target = battle_scene.battle_stage.GetFriendTarget();
                        if (hit_target != null && standard.status.group == "味方")
                        {
                            rtn.Add(hit_target);
                        }
                        else
                        {
                            // Random ally pick with no column bonus. Each character on standard's
                            // side with dead_wait_timer below 0 draws 0..49, and the highest draw
                            // wins. Unlike the opponent picks, main_mode is not checked here. A
                            // "味方" standard also lands here when the stage has no ally target.
                            Dictionary<int, CharacterBase> rand_chara_list = new Dictionary<int, CharacterBase>();
                            foreach (CharacterBase character in battle_scene.characters)
                            {
                                int rand_value = prireto.random.Next(50);
                                if (character.status.dead_wait_timer < 0)
                                {
                                    if (standard.status.group == "味方")
                                    {
                                        if (character.status.group == "味方")
                                        {
                                            if (!rand_chara_list.ContainsKey(rand_value))
                                            {
                                                rand_chara_list.Add(rand_value, character);
                                            }
                                        }
                                    }
                                    else if (standard.status.group == "敵")
                                    {
                                        if (character.status.group == "敵")
                                        {
                                            if (!rand_chara_list.ContainsKey(rand_value))
                                            {
                                                rand_chara_list.Add(rand_value, character);
                                            }
                                        }
                                    }
                                }
                            }
                            CharacterBase rand_max_chara = null;
                            int rand_max = -1;
                            foreach (KeyValuePair<int, CharacterBase> pair in rand_chara_list)
                            {
                                if (pair.Key > rand_max)
                                {
                                    rand_max_chara = pair.Value;
                                    rand_max = pair.Key;
                                }
                            }
                            rtn.Add(rand_max_chara);
                        }
                        break;
                    }
                // Compares the two groups directly, so this kind works for any group string,
                // unlike the opponent kinds.
                case "味方 全体":
                    foreach (CharacterBase character in battle_scene.characters)
                    {
                        if (standard.status.group == character.status.group)
                        {
                            rtn.Add(character);
                        }
                    }
                    break;
                // Yields standard only if that same object is still in battle_scene.characters.
                case "自身":
                    foreach (CharacterBase character in battle_scene.characters)
                    {
                        if (standard == character)
                        {
                            rtn.Add(character);
                        }
                    }
                    break;
            }
            // The index advances only when nothing is removed, because RemoveAt shifts the next
            // entry into slot i and advancing would skip it. Example: with [A, B] where A has
            // dead_wait_timer 30, A is removed, and B, now at index 0, is checked next.
            for (int i = 0; rtn.Count() > i;)
            {
                CharacterBase character = rtn[i];
                if(character == null)
                {
                    i++; continue;
                }
                if (character.status.dead_wait_timer >= 0)
                {
                    rtn.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            return rtn;
        }
    }
}

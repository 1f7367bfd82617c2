/*
 * Casts each party member's spells in a seeded battle and checks the hp, battle effects, grid
 * positions and music state they leave. It also measures how single effects scale a fixed hit and
 * healing. Cast refills the party before each spell, and Act waits until the caster is back in
 * 入力待ち, so each assertion sees the spell's full result. The goblin gets 200 hp, and HoldSpawns
 * keeps it the only enemy throughout.
 */
using Prireto.Game.BattleEffect;
using Prireto.Game.Character;
using Prireto.Game.Scene;
using System.Drawing;
using System.Linq;
using Xunit;

namespace Prireto.Tests
{
    public class SpellTest
    {
        /// <summary>
        /// True when the character has any battle effect of type T.
        /// </summary>
        static bool Has<T>(CharacterBase character) => character.battle_effects.OfType<T>().Any();

        /// <summary>
        /// Issues a spell with the party at full health, so the enemy's attacks knock nobody out.
        /// </summary>
        static void Cast(Game game, string name, string spell)
        {
            foreach (var ally in game.Allies)
            {
                ally.status.hp = ally.status.hp_max;
            }
            game.Act(name, "魔法 " + spell);
        }

        [Fact]
        public void AkaneSpellsReachTheirTargets()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var akane = game.Ally("琴葉茜");
                var goblin = game.Enemies.Single();
                // 200 hp keeps the goblin standing until なんでやねん, which brings it to 0.
                goblin.status.hp = goblin.status.hp_max = 200;
                game.HoldSpawns();

                game.Command("琴葉茜 魔法 パンジャンドラム");
                game.Updates(1);
                // One update after the command, the caster is in the 詠唱中 sub mode.
                Assert.Equal("詠唱中", Game.Field<string>(akane, "sub_mode"));
                game.Frames(1);
                game.UpdatesUntil(() => akane.status.main_mode == "入力待ち");
                // パンジャンドラム takes 200 to 175, and ナイトメア then takes 175 to 140.
                Assert.Equal(175, goblin.status.hp);

                Cast(game, "琴葉茜", "ナイトメア");
                Assert.Equal(140, goblin.status.hp);
                Assert.True(Has<OTL>(goblin));

                Cast(game, "琴葉茜", "デスマーチ");
                Assert.All(game.Allies, a => Assert.True(Has<HP_Keizoku_Kaifuku>(a)));

                Cast(game, "琴葉茜", "マジックブースト");
                Assert.True(Has<MagicBoost>(akane));
                // MagicBoost goes to Akane only, not to Aoi.
                Assert.False(Has<MagicBoost>(game.Ally("琴葉葵")));

                Cast(game, "琴葉茜", "ヒロイックドライブ");
                Assert.True(Has<HiroicDrive>(akane));
                Assert.Equal(BattleScene.BGMFlag.BGMState.Battle_HiroicDrive_Akane, game.Battle.bgm_flag.state);
                // During ヒロイックドライブ, Akane stands at (0,2) and Yukari at (1,1). Once it wears off
                // they return to (1,2) and (0,1).
                Assert.Equal(new Point(0, 2), akane.status.square.pos);
                Assert.Equal(new Point(1, 1), game.Ally("結月ゆかり").status.square.pos);
                game.Frames(1);

                game.Ally("結月ゆかり").status.hp = 50;
                game.Act("琴葉茜", "魔法 なんでやねん");
                Assert.Equal(0, goblin.status.hp);
                Assert.True(game.Ally("結月ゆかり").status.hp >= 130);

                // Waits up to 2000 updates for HiroicDrive to end. The extra update lets the BGM
                // state go back to Battle_Nomal and the positions return.
                game.UpdatesUntil(() => !Has<HiroicDrive>(akane), 2000);
                game.Updates(1);
                Assert.Equal(BattleScene.BGMFlag.BGMState.Battle_Nomal, game.Battle.bgm_flag.state);
                Assert.Equal(new Point(1, 2), akane.status.square.pos);
                Assert.Equal(new Point(0, 1), game.Ally("結月ゆかり").status.square.pos);
            }
        }

        [Fact]
        public void AoiAndYukariSpellsReachTheirTargets()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var goblin = game.Enemies.Single();
                goblin.status.hp = goblin.status.hp_max = 200;
                game.HoldSpawns();
                var yukari = game.Ally("結月ゆかり");

                // The ターゲット command picks the ally that ATM heals.
                game.Command("ターゲット 結月ゆかり");
                yukari.status.hp = 50;
                game.Act("琴葉葵", "魔法 ATM");
                Assert.Equal(80, yukari.status.sub_mode_healing_value);
                Assert.True(yukari.status.hp >= 122);

                game.Command("ターゲット 琴葉茜");
                Cast(game, "琴葉葵", "YDK");
                Cast(game, "琴葉葵", "YDK");
                // Casting YDK twice leaves a single YDK on Akane.
                Assert.Single(game.Ally("琴葉茜").battle_effects.OfType<YDK>());

                // 0 1 is the square where the goblin starts.
                game.Command("ターゲット 0 1");
                Cast(game, "琴葉葵", "OTL");
                Assert.True(Has<OTL>(goblin));
                Cast(game, "琴葉葵", "ASMR");
                // Written as the goblin's 200 hp less the two amounts it loses here.
                Assert.Equal(200 - 40 - 3, goblin.status.hp);

                Cast(game, "結月ゆかり", "パーフェクトウォール");
                Assert.All(game.Allies, a => Assert.True(Has<Kanzen_Damage_Mukou>(a)));
                game.Frames(1);
                int hp = yukari.status.hp;
                yukari.EffectDamage(50);
                // Under Kanzen_Damage_Mukou, a 50-point hit leaves hp unchanged.
                Assert.Equal(hp, yukari.status.hp);
                game.UpdatesUntil(() => !Has<Kanzen_Damage_Mukou>(yukari), 800);
            }
        }

        [Fact]
        public void BattleEffectsChangeDamageAndHealing()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var yukari = game.Ally("結月ゆかり");
                // Clears effects and refills hp before each 10-point hit, so each result is that
                // hit alone. OTL gives 13, YDK 8, Kanzen_Damage_Mukou 0 and HiroicDrive 2.
                int Hit(params BattleEffectBase[] effects)
                {
                    yukari.battle_effects.Clear();
                    yukari.battle_effects.AddRange(effects);
                    yukari.status.hp = yukari.status.hp_max;
                    yukari.EffectDamage(10);
                    return yukari.status.hp_max - yukari.status.hp;
                }
                Assert.Equal(10, Hit());
                Assert.Equal(13, Hit(new OTL(yukari)));
                Assert.Equal(8, Hit(new YDK(yukari)));
                Assert.Equal(0, Hit(new Kanzen_Damage_Mukou(yukari)));
                Assert.Equal(2, Hit(new HiroicDrive(yukari, game.Battle)));

                yukari.battle_effects.Clear();
                yukari.battle_effects.Add(new YDK(yukari));
                yukari.status.hp = 100;
                game.Updates(120);
                // With YDK alone, 120 updates raise Yukari from 100 to 103.
                Assert.Equal(103, yukari.status.hp);

                var akane = game.Ally("琴葉茜");
                var goblin = game.Enemies.Single();
                goblin.status.hp = goblin.status.hp_max = 200;
                akane.battle_effects.Add(new MagicBoost(akane));
                game.Act("琴葉茜", "攻撃");
                // With MagicBoost, Akane's plain attack takes 13 hp from the goblin.
                Assert.Equal(200 - 13, goblin.status.hp);
            }
        }
    }
}

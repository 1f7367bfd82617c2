using Prireto.Game;
using Prireto.Game.BattleEffect;
using Prireto.Game.Character;
using Prireto.Game.Character.Enemy;
using Prireto.Game.Scene;
using System.Drawing;
using System.Linq;
using Xunit;

namespace Prireto.Tests
{
    public class BattleTest
    {
        [Fact]
        public void AttackChargesHitsAndRecovers()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var akane = game.Ally("琴葉茜");
                var goblin = game.Enemies.Single();
                game.Command("琴葉茜 攻撃");
                game.Updates(1);
                Assert.Equal("行動前待機", akane.status.main_mode);
                Assert.Equal(250, akane.wait_gage.max);
                game.UpdatesUntil(() => akane.status.main_mode == "行動後待機");
                Assert.Equal(4, goblin.status.hp);
                game.Frames(1);
                game.UpdatesUntil(() => akane.status.main_mode == "入力待ち");
            }
        }

        [Fact]
        public void EachAllyHitsAndTheFrontColumnAddsThree()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var goblin = game.Enemies.Single();
                goblin.status.hp = goblin.status.hp_max = 200;
                game.Act("琴葉茜", "攻撃");
                Assert.Equal(194, goblin.status.hp);
                game.Act("結月ゆかり", "攻撃");
                // 結月ゆかり starts in the front column: 15 + 3.
                Assert.Equal(176, goblin.status.hp);
                game.Act("琴葉葵", "攻撃");
                Assert.Equal(165, goblin.status.hp);

                game.Command("琴葉茜 移動 前へ");
                Assert.Equal(new Point(0, 2), game.Ally("琴葉茜").status.square.pos);
                game.Act("琴葉茜", "攻撃");
                Assert.Equal(156, goblin.status.hp);
                game.Command("琴葉茜 移動 後ろへ");
                Assert.Equal(new Point(1, 2), game.Ally("琴葉茜").status.square.pos);
            }
        }

        [Fact]
        public void ACommandWaitsForInputWaiting()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                game.Command("琴葉葵 攻撃");
                game.Updates(1);
                int chains = game.Battle.time_sequence_manager.action_chains.Count;
                game.Command("琴葉葵 攻撃");
                game.Command("琴葉葵 移動 前へ");
                Assert.Equal(chains, game.Battle.time_sequence_manager.action_chains.Count);
                Assert.Equal(new Point(1, 0), game.Ally("琴葉葵").status.square.pos);
            }
        }

        [Fact]
        public void TargetPicksTheEnemySquareAndTheAlly()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var goblin = game.Enemies.Single();
                var kinoko = new KinokoLv1(game.Battle, game.P.game_app.textures.kinoko_lv1_texture);
                game.Battle.enemy_generator.Generate(kinoko, 1, 2);
                game.Command("ターゲット 1 2");
                game.Command("ターゲット 琴葉葵");
                Assert.Equal(new Point(1, 2), game.Battle.battle_stage.GetEnemyTargetPoint());
                Assert.Same(game.Ally("琴葉葵"), game.Battle.battle_stage.GetFriendTarget());
                game.Frames(1);

                game.Act("琴葉葵", "魔法 ASMR");
                Assert.Equal(0, kinoko.status.hp);
                Assert.Equal(10, goblin.status.hp);

                // With column 0 empty, a dying enemy on the picked square gives way to a living one.
                game.HoldSpawns();
                goblin.status.square = game.Battle.battle_stage.GetSquare("敵", 1, 0);
                var dying = new KinokoLv1(game.Battle, game.P.game_app.textures.kinoko_lv1_texture);
                game.Battle.enemy_generator.Generate(dying, 1, 1);
                dying.status.hp = 0;
                game.Command("ターゲット 1 1");
                game.Updates(1);
                Assert.Equal(new[] { goblin }, game.Battle.character_manager.GetCharacters(game.Ally("琴葉茜"), "敵 単体"));
            }
        }

        [Fact]
        public void EnemiesAttackThePartyByThemselves()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var allies = game.Allies;
                game.UpdatesUntil(() => allies.Sum(a => a.status.hp) < 370);
                Assert.Equal(362, allies.Sum(a => a.status.hp));
            }
        }

        [Fact]
        public void ADefeatedEnemyScoresAndVanishesAndAClearedWaveBringsTheNext()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var goblin = game.Enemies.Single();
                goblin.EffectDamage(10);
                game.UpdatesUntil(() => game.Score == 3);
                Assert.Contains(goblin, game.Battle.characters);
                game.UpdatesUntil(() => !game.Battle.characters.Contains(goblin), 100);
                game.Updates(1);
                Assert.Equal(3 + 100 + 20, game.Score);
                Assert.Equal(new[] { new Point(0, 0), new Point(0, 2) }, game.Enemies.Select(e => e.status.square.pos));
                Assert.DoesNotContain(game.Battle.time_sequence_manager.action_chains, c => c.character == goblin);
            }
        }

        [Fact]
        public void SingleSpawnsComeOnATimerAndLevelUpWhoStandsThere()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                game.Updates(1199);
                Assert.Single(game.Enemies);
                game.UpdatesUntil(() => game.Enemies.Length == 2 || game.Enemies.Single() is GobrinLv2, 100);

                var board = new[] { 0, 1 }.SelectMany(x => new[] { 0, 1, 2 }.Select(y => new Point(x, y)))
                    .Where(p => game.Battle.enemy_generator.GetEnemyByMapPosition(p.X, p.Y) == null).ToList();
                foreach (var p in board)
                {
                    game.Battle.enemy_generator.Generate(new KinokoLv1(game.Battle, game.P.game_app.textures.kinoko_lv1_texture), p.X, p.Y);
                }
                foreach (var ally in game.Allies)
                {
                    ally.status.hp = ally.status.hp_max = 10000;
                }
                int lv2 = game.Enemies.Count(e => e is GobrinLv2 || e is KinokoLv2);
                game.UpdatesUntil(() => game.Enemies.Count(e => e is GobrinLv2 || e is KinokoLv2 || e is GobrinLv3) > lv2, 3000);
                Assert.Equal(6, game.Enemies.Length);
            }
        }

        [Fact]
        public void AKnockedOutAllyDropsItsActionsAndHealingRevivesIt()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var akane = game.Ally("琴葉茜");
                game.Command("琴葉茜 攻撃");
                akane.battle_effects.Add(new MagicBoost(akane));
                game.Updates(1);
                akane.EffectDamage(9999);
                game.Updates(1);
                Assert.Equal("戦闘不能", akane.status.main_mode);
                Assert.Empty(akane.battle_effects);
                Assert.DoesNotContain(game.Battle.time_sequence_manager.action_chains, c => c.character == akane);
                game.Command("琴葉茜 攻撃");
                Assert.DoesNotContain(game.Battle.time_sequence_manager.action_chains, c => c.character == akane);
                game.Frames(1);

                akane.EffectHealing(10);
                game.Updates(1);
                Assert.Equal("入力待ち", akane.status.main_mode);
                Assert.IsType<BattleScene>(game.Scene);

                foreach (var ally in game.Allies)
                {
                    ally.EffectDamage(9999);
                }
                game.Updates(1);
                Assert.IsType<GameOverScene>(game.Scene);
            }
        }
    }
}

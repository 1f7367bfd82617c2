/*
 * Runs the real game window under xUnit and steps it by hand. The Game helper builds and shows
 * Form1, seeds the game's random source, and advances either whole frames through game_app.Update
 * or only the scene updates. Tests send text commands through speach_to_do.InputCommand. They read
 * private fields and call OnKeyDown through reflection, and sample the GL framebuffer with
 * ReadPixels. Each test makes and disposes its own Game. The assembly attribute turns off parallel
 * runs because every test goes through the one static Prireto.prireto instance.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Prireto.Game.Character;
using Prireto.Game.Character.Enemy;
using Prireto.Game.Scene;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prireto.Tests
{
    /// <summary>
    /// Starts the game as Program.Main does (a Form1, shown) and drives it as the frame loop and
    /// the command box do. Updates runs the scenes without drawing them, for long waits.
    /// </summary>
    public sealed class Game : IDisposable
    {
        /// <summary>
        /// Built by the field initializer, which runs before the constructor body, so the
        /// constructor can show it at once.
        /// </summary>
        public readonly Form1 form = new Form1();

        public Game()
        {
            form.Show();
            // The same enemy targets, spawns and voice lines every run.
            P.random = new Random(1);
        }

        public Prireto P => Prireto.prireto;
        /// <summary>
        /// Reads the scene manager on every access, so it follows scene changes. Battle's cast
        /// throws InvalidCastException whenever the current scene is not a BattleScene.
        /// </summary>
        public SceneBase Scene => P.game_app.scene_manager.GetTargetScene();
        public BattleScene Battle => (BattleScene)Scene;

        /// <summary>
        /// A full game_app.Update per step, including drawing. Tests use it before pixel checks and
        /// where drawing state matters.
        /// </summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                P.game_app.Update();
            }
        }

        public void Updates(int count)
        {
            for (int i = 0; i < count; i++)
            {
                P.game_app.scene_manager.Update();
            }
        }

        /// <summary>
        /// The condition is checked before each step, so nothing runs if it already holds. With the
        /// default max, 5000 updates without success end in a failed assertion rather than an
        /// endless loop.
        /// </summary>
        public void UpdatesUntil(Func<bool> condition, int max = 5000)
        {
            for (int i = 0; i < max && !condition(); i++)
            {
                Updates(1);
            }
            Assert.True(condition(), "the game never got there");
        }

        /// <summary>
        /// Passes the text straight to the game's command interpreter, for example スタート or a
        /// character name followed by an order.
        /// </summary>
        public void Command(string command)
        {
            P.speach_to_do.InputCommand(command);
        }

        public void StartBattle()
        {
            // One frame first so the start menu is the current scene. The two frames after スタート
            // are what the tests rely on for the BattleScene and its first goblin to be in place.
            Frames(1);
            Command("スタート");
            Frames(2);
        }

        /// <summary>
        /// Issues the command and waits until the character is back in 入力待ち.
        /// </summary>
        public void Act(string name, string command)
        {
            Command(name + " " + command);
            Updates(1);
            // Checking that the mode has left 入力待ち proves the command was taken. Without this
            // check, UpdatesUntil would return at once on a character that never started.
            Assert.NotEqual("入力待ち", Ally(name).status.main_mode);
            UpdatesUntil(() => Ally(name).status.main_mode == "入力待ち");
        }

        /// <summary>
        /// Keeps the single spawns away, so no level-up replaces an enemy while a test watches it.
        /// </summary>
        public void HoldSpawns()
        {
            var generator = Battle.enemy_generator;
            // Half of int.MinValue sets the private counter far below zero while leaving room so
            // arithmetic on it in either direction cannot wrap around.
            generator.GetType().GetField("add_counter", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(generator, int.MinValue / 2);
        }

        public CharacterBase Ally(string name) => Battle.character_manager.player_characters[name];
        /// <summary>
        /// Allies and Enemies filter by the group strings 味方 and 敵 and build a new array on each
        /// call, so a held array is a snapshot.
        /// </summary>
        public CharacterBase[] Allies => Battle.characters.Where(c => c.status.group == "味方").ToArray();
        public CharacterBase[] Enemies => Battle.characters.Where(c => c.status.group == "敵").ToArray();
        public int Score => Field<int>(Battle, "score");

        /// <summary>
        /// Looks up a non-public instance field by name on the owner's runtime type. A wrong name
        /// gives null from GetField, and the GetValue call then throws NullReferenceException.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void Press(Control control, Keys key)
        {
            // Calls the protected Control.OnKeyDown directly, so KeyDown handlers run as for a
            // real key press without going through the message loop.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        public static Color Pixel(int x, int y)
        {
            var rgba = new byte[4];
            // ReadPixels counts y from the bottom of the framebuffer and fills the bytes in R, G,
            // B, A order. The next line reorders them for Color.FromArgb.
            GL.ReadPixels(x, y, 1, 1, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, rgba);
            return Color.FromArgb(rgba[3], rgba[0], rgba[1], rgba[2]);
        }

        public void Dispose()
        {
            // ToList copies OpenForms first, because closing a form changes that collection while
            // it would be enumerated.
            foreach (var command_form in Application.OpenForms.OfType<CommandForm>().ToList())
            {
                command_form.Close();
            }
            // The form may already be disposed, as after 終了, so Close is called only when it is
            // still open.
            if (!form.IsDisposed)
            {
                form.Close();
            }
        }
    }

    public class GameTest
    {
        [Fact]
        public void StartOpensTheWindowOnTheStartMenu()
        {
            using (var game = new Game())
            {
                game.Frames(1);
                Assert.IsType<StartMenuScene>(game.Scene);
                Assert.Equal("となえてアカネちゃん ～ゼロの魔術師～ ver0.00.00", game.form.Text);
                Assert.Equal(new Size(1280, 720), game.form.Controls.OfType<GLControl>().Single().Size);
                game.Frames(1);
                Assert.Equal(Color.FromArgb(255, 242, 142, 164), Game.Pixel(10, 10));
            }
        }

        [Fact]
        public void F3OpensTheCommandBoxAndEnterSendsItsText()
        {
            using (var game = new Game())
            {
                game.Frames(1);
                Game.Press(game.form, Keys.F3);
                var command_form = Application.OpenForms.OfType<CommandForm>().Single();
                var text_box = command_form.Controls.OfType<TextBox>().Single();
                text_box.Text = "スタート";
                Game.Press(text_box, Keys.Enter);
                game.Frames(1);
                Assert.IsType<BattleScene>(game.Scene);
                Assert.Equal("スタート", text_box.Text);
            }
        }

        [Fact]
        public void StartBeginsTheBattle()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                // The three hp values follow the order of the names in the array.
                Assert.Equal(new[] { 70, 180, 120 }, new[] { "琴葉茜", "結月ゆかり", "琴葉葵" }.Select(n => game.Ally(n).status.hp));
                Assert.Equal(new Point(1, 2), game.Ally("琴葉茜").status.square.pos);
                var goblin = Assert.IsType<GobrinLv1>(game.Enemies.Single());
                Assert.Equal(new Point(0, 1), goblin.status.square.pos);
                Assert.Equal(0, game.Score);
            }
        }

        [Fact]
        public void CommandsOutsideABattleDoNothing()
        {
            using (var game = new Game())
            {
                game.Frames(1);
                game.Command("琴葉茜 攻撃");
                game.Command("ターゲット 0 1");
                game.Command("あいうえお");
                game.Frames(1);
                Assert.IsType<StartMenuScene>(game.Scene);
            }
        }

        [Fact]
        public void GameOverRestartsOrEnds()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                foreach (var ally in game.Allies)
                {
                    // 9999 is more than any ally's starting hp, so each ally drops to 0.
                    ally.EffectDamage(9999);
                }
                game.Frames(2);
                Assert.IsType<GameOverScene>(game.Scene);

                game.Command("リスタート");
                game.Frames(2);
                Assert.Equal(new[] { 70, 180, 120 }, game.Allies.Select(a => a.status.hp));

                // Knocks down every character again, enemies included, so that 終了 is given in the
                // game-over scene.
                game.Battle.characters.ForEach(c => c.EffectDamage(9999));
                game.Frames(2);
                game.Command("終了");
                // The window closes inside the frame loop's own frame.
                for (int i = 0; i < 500 && !game.form.IsDisposed; i++)
                {
                    // DoEvents lets the queued close run. The loop allows 500 tries of 2 ms, about
                    // one second.
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(2);
                }
                Assert.True(game.form.IsDisposed);
            }
        }

        [Fact]
        public void PettankoKnocksThePartyOutAtOnce()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var allies = game.Allies;
                game.Command("ぺったんこ");
                // A single scene update is enough for ぺったんこ to bring every ally to 0 hp.
                game.Updates(1);
                Assert.All(allies, a => Assert.Equal(0, a.status.hp));
                Assert.StartsWith("「リスタート」", Game.Field<string>(game.Scene, "setumei_text"));
            }
        }

        [Fact]
        public void FontFamilyLogPrintsTheInstalledFonts()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                DrawString.FontFamiyLog();
            }
            finally
            {
                // Restoring Console.Out in finally keeps later tests from writing into this
                // StringWriter even when the call throws.
                Console.SetOut(console);
            }
            Assert.Contains("IPA", output.ToString());
        }
    }
}

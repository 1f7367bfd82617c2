/*
 * Checks the game's sound layer through the OpenAL state of each Sound's source, found through
 * private fields of the sound manager and of Sound. Wave writes small RIFF/WAVE files to disk so
 * ReadWave can be checked per channel count and bit depth. The tests that run the game check which
 * sounds loop, their gain, when a delayed sound starts and when ended or replaced sounds are
 * disposed.
 */
using OpenTK.Audio.OpenAL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Prireto.Game.Scene;
using Xunit;

namespace Prireto.Tests
{
    public class SoundTest
    {
        static List<Sound> Sounds(Game game) => Game.Field<List<Sound>>(game.P.sound_manager, "sounds");
        static int Source(Sound sound) => Game.Field<int>(sound, "source");
        static bool Looping(Sound sound)
        {
            AL.GetSource(Source(sound), ALSourceb.Looping, out bool looping);
            return looping;
        }
        static float Gain(Sound sound)
        {
            AL.GetSource(Source(sound), ALSourcef.Gain, out float gain);
            return gain;
        }
        /// <summary>
        /// Exactly one sound may loop, and the tests take it as the background music. Single throws
        /// if there is none or more than one.
        /// </summary>
        static Sound Music(Game game) => Sounds(game).Single(Looping);

        /// <summary>
        /// Builds a PCM file: a 16-byte fmt chunk with format 1, a byte rate of rate * channels *
        /// bits / 8, and a block align of channels * bits / 8. For 2 channels, 8 bits and 11025 Hz
        /// that gives 22050 bytes per second and 2 bytes per frame.
        /// </summary>
        static string Wave(int channels, int bits, int rate, byte[] samples, bool extra_chunk)
        {
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(Encoding.ASCII.GetBytes("WAVE"));
            w.Write(Encoding.ASCII.GetBytes("fmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)channels);
            w.Write(rate);
            w.Write(rate * channels * bits / 8);
            w.Write((short)(channels * bits / 8));
            w.Write((short)bits);
            if (extra_chunk)
            {
                w.Write(Encoding.ASCII.GetBytes("LIST"));
                // The LIST chunk declares 3 bytes but writes 4. The fourth is the RIFF pad byte
                // for an odd-sized chunk, so a reader must round the size up to even to reach the
                // data chunk.
                w.Write(3);
                w.Write(new byte[] { 1, 2, 3, 0 });
            }
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(samples.Length);
            w.Write(samples);
            string path = Path.GetTempFileName();
            using (var file = new BinaryWriter(File.Create(path)))
            {
                file.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts the body from WAVE onward and leaves out the first 8 bytes.
                file.Write((int)body.Length);
                file.Write(body.ToArray());
            }
            return path;
        }

        [Fact]
        public void TheBattleMusicLoopsAndACommandSpeaks()
        {
            using (var game = new Game())
            {
                game.StartBattle();
                var music = Music(game);
                // The music plays at gain 0.15, while the voice below plays at 1.
                Assert.Equal(0.15f, Gain(music), 3);
                Assert.Equal(ALSourceState.Playing, AL.GetSourceState(Source(music)));

                game.Command("琴葉茜 攻撃");
                game.Updates(1);
                // The newest sound is taken from the end of the list.
                var voice = Sounds(game).Last();
                Assert.False(Looping(voice));
                Assert.Equal(1f, Gain(voice), 3);
            }
        }

        [Fact]
        public void WaveFilesAreReadWithTheirFormat()
        {
            var samples = new byte[] { 0x80, 0x7f, 0x81, 0x80 };
            var format = ALFormat.Mono8;
            // The LIST chunk is skipped, so the samples come back unchanged.
            Assert.Equal(samples, Sound.ReadWave(Wave(2, 8, 11025, samples, true), out format, out int frequency));
            Assert.Equal(ALFormat.Stereo8, format);
            Assert.Equal(11025, frequency);
            Sound.ReadWave(Wave(1, 16, 22050, samples, false), out format, out frequency);
            Assert.Equal(ALFormat.Mono16, format);
            Assert.Equal(22050, frequency);
        }

        [Fact]
        public void ASoundPlaysAfterItsDelayAndIsFreedOnceItEnds()
        {
            using (var game = new Game())
            {
                game.Frames(1);
                // 882 bytes of 16-bit mono is 441 samples, 20 ms of silence at 22050 Hz.
                string path = Wave(1, 16, 22050, new byte[882], false);
                var delayed = new Sound(path, 1, 300);
                // The source is still Initial right after construction, so the delayed sound has
                // not started yet. The loop then waits up to 200 x 10 ms for it to end.
                Assert.Equal(ALSourceState.Initial, AL.GetSourceState(Source(delayed)));
                for (int i = 0; i < 200 && !delayed.IsEnd(); i++)
                {
                    Thread.Sleep(10);
                }
                Assert.True(delayed.IsEnd());

                // Creating another sound is what removes the ended one from the list and disposes
                // it, as the next assertions show.
                var next = new Sound(path);
                Assert.DoesNotContain(delayed, Sounds(game));
                Assert.True(Game.Field<bool>(delayed, "is_disposed"));
                Assert.Contains(next, Sounds(game));
            }
        }

        [Fact]
        public void TheMusicChangesWithTheBgmFlagAndEveryThingStopsOnClose()
        {
            // No using block, because the test calls Dispose itself and checks the sounds
            // afterwards.
            var game = new Game();
            game.StartBattle();
            var battle = game.Battle;
            var normal = Music(game);
            battle.bgm_flag.is_hiroic_drive_akane = true;
            // One update after the flag changes is enough to dispose the old music and start the
            // new one.
            game.Updates(1);
            Assert.True(Game.Field<bool>(normal, "is_disposed"));
            Assert.Equal(BattleScene.BGMFlag.BGMState.Battle_HiroicDrive_Akane, battle.bgm_flag.state);
            var hiroic = Music(game);
            battle.bgm_flag.is_hiroic_drive_akane = false;
            game.Updates(1);
            Assert.True(Game.Field<bool>(hiroic, "is_disposed"));
            Assert.True(Looping(Music(game)));

            var sounds = Sounds(game).ToList();
            game.Dispose();
            // The list was copied before Dispose, so every sound that was alive then can be
            // checked afterwards.
            Assert.All(sounds, s => Assert.True(Game.Field<bool>(s, "is_disposed")));
        }
    }
}

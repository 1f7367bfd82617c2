using OpenTK.Audio;
using OpenTK.Audio.OpenAL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Prireto
{
    /// <summary>
    /// Opens the OpenAL device and keeps every sound that plays, so a sound nobody keeps still
    /// plays to its end; it is freed when the next sound starts after that.
    /// </summary>
    public class SoundManager : IDisposable
    {
        AudioContext context = new AudioContext();
        List<Sound> sounds = new List<Sound>();

        public void Add(Sound sound)
        {
            foreach (var ended in sounds.Where(s => s.IsEnd()).ToList())
            {
                ended.Dispose();
            }
            sounds.Add(sound);
        }

        public void Remove(Sound sound)
        {
            sounds.Remove(sound);
        }

        public void Dispose()
        {
            foreach (var sound in sounds.ToList())
            {
                sound.Dispose();
            }
            context.Dispose();
        }
    }

    /// <summary>
    /// A WAV file (RIFF PCM, 8 or 16 bit, mono or stereo) played through OpenAL. volume is the
    /// gain, delay the milliseconds before it starts, and loop repeats it until Dispose.
    /// </summary>
    public class Sound : IDisposable
    {
        int source;
        int buffer;
        SoundManager sound_manager;
        Timer delay_timer;
        bool is_played;
        bool is_disposed;

        public Sound(string path, double volume = 1, int delay = 0, bool loop = false)
        {
            byte[] data = ReadWave(path, out ALFormat format, out int frequency);
            buffer = AL.GenBuffer();
            AL.BufferData(buffer, format, data, data.Length, frequency);
            source = AL.GenSource();
            AL.Source(source, ALSourcei.Buffer, buffer);
            AL.Source(source, ALSourcef.Gain, (float)volume);
            AL.Source(source, ALSourceb.Looping, loop);

            sound_manager = Prireto.prireto.sound_manager;
            sound_manager.Add(this);
            if (delay > 0)
            {
                delay_timer = new Timer(_ => Play(), null, delay, Timeout.Infinite);
            }
            else
            {
                Play();
            }
        }

        void Play()
        {
            lock (this)
            {
                if (!is_disposed)
                {
                    AL.SourcePlay(source);
                    is_played = true;
                }
            }
        }

        public bool IsEnd()
        {
            lock (this)
            {
                return is_played && AL.GetSourceState(source) == ALSourceState.Stopped;
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                if (is_disposed)
                {
                    return;
                }
                is_disposed = true;
                delay_timer?.Dispose();
                AL.SourceStop(source);
                AL.DeleteSource(source);
                AL.DeleteBuffer(buffer);
            }
            sound_manager.Remove(this);
        }

        /// <summary>
        /// Returns the samples of the data chunk; the fmt chunk gives the format and rate.
        /// </summary>
        internal static byte[] ReadWave(string path, out ALFormat format, out int frequency)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                reader.ReadBytes(12);
                int channels = 1;
                int bits = 16;
                frequency = 0;
                while (true)
                {
                    string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    if (id == "data")
                    {
                        format = channels == 1 ? (bits == 8 ? ALFormat.Mono8 : ALFormat.Mono16) : (bits == 8 ? ALFormat.Stereo8 : ALFormat.Stereo16);
                        return reader.ReadBytes(size);
                    }
                    byte[] chunk = reader.ReadBytes(size + size % 2);
                    if (id == "fmt ")
                    {
                        channels = BitConverter.ToInt16(chunk, 2);
                        frequency = BitConverter.ToInt32(chunk, 4);
                        bits = BitConverter.ToInt16(chunk, 14);
                    }
                }
            }
        }
    }
}

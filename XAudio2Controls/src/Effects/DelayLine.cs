using System;

namespace XAudio2Controls
{
    /// <summary>
    /// A ring of the last samples written, read back at a (fractional) delay.
    /// </summary>
    internal class DelayLine
    {
        private readonly float[] buffer;
        private int next;

        internal DelayLine(int length)
        {
            buffer = new float[length];
        }

        /// <summary>
        /// One line a channel, each holding <paramref name="seconds"/> at <paramref name="fs"/>.
        /// </summary>
        internal static DelayLine[] PerChannel(int channels, double seconds, int fs)
        {
            DelayLine[] lines = new DelayLine[channels];
            for (int i = 0; i < channels; i++)
            {
                lines[i] = new DelayLine((int)(seconds * fs) + 2);
            }
            return lines;
        }

        /// <summary>
        /// The sample written <paramref name="delay"/> samples ago (1 is the last one), linearly
        /// interpolated; the delay is held between 1 and the line's length.
        /// </summary>
        internal float Read(double delay)
        {
            delay = Math.Min(Math.Max(delay, 1), buffer.Length - 1);
            int whole = (int)delay;
            float a = buffer[(next - whole + buffer.Length) % buffer.Length];
            float b = buffer[(next - whole - 1 + buffer.Length) % buffer.Length];
            return (float)(a + (b - a) * (delay - whole));
        }

        internal void Write(float sample)
        {
            buffer[next] = sample;
            next = (next + 1) % buffer.Length;
        }
    }
}

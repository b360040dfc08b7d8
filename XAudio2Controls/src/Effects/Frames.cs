using System;
using System.Runtime.InteropServices;
using SharpDX.XAPO;

namespace XAudio2Controls
{
    /// <summary>
    /// Walks the 32-bit float interleaved frames that XAudio2 hands an effect.
    /// </summary>
    internal static class Frames
    {
        /// <summary>
        /// Hands every input sample, frame by frame, with its channel, to <paramref name="process"/>
        /// and writes what it returns to the output. A disabled effect passes its input through.
        /// </summary>
        internal static void Process(BufferParameters[] input, BufferParameters[] output, int channels, bool isEnabled, Func<float, int, float> process)
        {
            int count = input[0].ValidFrameCount * channels;
            float[] samples = new float[count];
            Marshal.Copy(input[0].Buffer, samples, 0, count);
            if (isEnabled)
            {
                for (int i = 0; i < count; i++)
                {
                    samples[i] = process(samples[i], i % channels);
                }
            }
            Marshal.Copy(samples, 0, output[0].Buffer, count);
            output[0].ValidFrameCount = input[0].ValidFrameCount;
            output[0].BufferFlags = input[0].BufferFlags;
        }
    }
}

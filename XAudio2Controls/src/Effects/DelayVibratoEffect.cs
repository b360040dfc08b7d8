using System;
using SharpDX.XAPO;

namespace XAudio2Controls
{
    public struct DelayVibratoParams
    {
        /// <summary>
        /// Hz of the swing.
        /// </summary>
        public float ModFreq;
        /// <summary>
        /// The width in ms, 0 - 10.
        /// </summary>
        public float DelayMS;
    }

    /// <summary>
    /// The input read from a delay line whose delay swings by the width around the width at
    /// ModFreq, so the pitch wavers; no dry signal.
    /// </summary>
    public class DelayVibratoEffect : AudioProcessorBase<DelayVibratoParams>
    {
        private const double MaxDelayInSeconds = 0.020;
        private DelayLine[] lines;
        private double phase;

        public override void LockForProcess(LockParameters[] inputLockedParameters, LockParameters[] outputLockedParameters)
        {
            base.LockForProcess(inputLockedParameters, outputLockedParameters);
            lines = DelayLine.PerChannel(InputFormatLocked.Channels, MaxDelayInSeconds, Fs);
        }

        public override void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled)
        {
            DelayVibratoParams p = Parameters;
            Frames.Process(inputProcessParameters, outputProcessParameters, lines.Length, isEnabled, (x, channel) =>
            {
                lines[channel].Write(x);
                float y = lines[channel].Read(1 + p.DelayMS / 1000 * Fs * (1 + Math.Sin(2 * Math.PI * phase)));
                if (channel == lines.Length - 1) phase = (phase + p.ModFreq / Fs) % 1;
                return y;
            });
        }
    }
}

using System;
using SharpDX.XAPO;

namespace XAudio2Controls
{
    public struct FlangerParams
    {
        /// <summary>
        /// Seconds, 0 - 0.014.
        /// </summary>
        public float DelayMS;
        public float Feedback;
        /// <summary>
        /// Hz of the sweep.
        /// </summary>
        public float Rate;
    }

    /// <summary>
    /// The dry signal plus one delayed copy whose delay sweeps from DelayMS down to 0 and back at
    /// Rate; the copy is fed back.
    /// </summary>
    public class FlangerEffect : AudioProcessorBase<FlangerParams>
    {
        private const double MaxDelayInSeconds = 0.014;
        private DelayLine[] lines;
        private double phase;

        public override void LockForProcess(LockParameters[] inputLockedParameters, LockParameters[] outputLockedParameters)
        {
            base.LockForProcess(inputLockedParameters, outputLockedParameters);
            lines = DelayLine.PerChannel(InputFormatLocked.Channels, MaxDelayInSeconds, Fs);
        }

        public override void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled)
        {
            FlangerParams p = Parameters;
            Frames.Process(inputProcessParameters, outputProcessParameters, lines.Length, isEnabled, (x, channel) =>
            {
                float wet = lines[channel].Read(p.DelayMS * Fs * (1 + Math.Cos(2 * Math.PI * phase)) / 2);
                lines[channel].Write(x + p.Feedback * wet);
                if (channel == lines.Length - 1) phase = (phase + p.Rate / Fs) % 1;
                return x + wet;
            });
        }
    }
}

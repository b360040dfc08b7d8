using System;
using SharpDX.XAPO;

namespace XAudio2Controls
{
    public struct ChorusParams
    {
        /// <summary>
        /// Seconds, 0 - 0.125.
        /// </summary>
        public float DelayMS;
        public float Feedback;
        /// <summary>
        /// Hz of the voices' delay swing.
        /// </summary>
        public float Rate;
        public int Voices;
    }

    /// <summary>
    /// The dry signal plus Voices delayed copies whose delays swing by a tenth below DelayMS, each
    /// voice's swing a part of a turn after the last one's; their mix is fed back.
    /// </summary>
    public class ChorusEffect : AudioProcessorBase<ChorusParams>
    {
        private const double MaxDelayInSeconds = 0.125;
        private DelayLine[] lines;
        private double phase;

        public override void LockForProcess(LockParameters[] inputLockedParameters, LockParameters[] outputLockedParameters)
        {
            base.LockForProcess(inputLockedParameters, outputLockedParameters);
            lines = DelayLine.PerChannel(InputFormatLocked.Channels, MaxDelayInSeconds, Fs);
        }

        public override void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled)
        {
            ChorusParams p = Parameters;
            int voices = Math.Max(1, p.Voices);
            Frames.Process(inputProcessParameters, outputProcessParameters, lines.Length, isEnabled, (x, channel) =>
            {
                float wet = 0;
                for (int v = 0; v < voices; v++)
                {
                    wet += lines[channel].Read(p.DelayMS * Fs * (0.9 + 0.1 * Math.Cos(2 * Math.PI * (phase + (double)v / voices))));
                }
                wet /= voices;
                lines[channel].Write(x + p.Feedback * wet);
                if (channel == lines.Length - 1) phase = (phase + p.Rate / Fs) % 1;
                return x + wet;
            });
        }
    }
}

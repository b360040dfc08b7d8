using System;
using System.Linq;
using SharpDX.XAPO;

namespace XAudio2Controls
{
    /// <summary>
    /// Dial fractions 0 - 1; Slope runs -0.5 - 1.
    /// </summary>
    public struct LimiterParams
    {
        public float Slope;
        public float Release;
        public float Attack;
        public float Threshhold;
    }

    /// <summary>
    /// Follows each channel's peak (Attack while it rises, Release while it falls) and, while the
    /// peak is above Threshhold, pulls the gain toward (Threshhold / peak) ^ Slope with the same
    /// smoothing; Slope 1 brings peaks down to the threshold.
    /// </summary>
    public class LimiterEffect : AudioProcessorBase<LimiterParams>
    {
        private float[] peaks;
        private float[] gains;

        public override void LockForProcess(LockParameters[] inputLockedParameters, LockParameters[] outputLockedParameters)
        {
            base.LockForProcess(inputLockedParameters, outputLockedParameters);
            peaks = new float[InputFormatLocked.Channels];
            gains = Enumerable.Repeat(1f, InputFormatLocked.Channels).ToArray();
        }

        public override void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled)
        {
            LimiterParams p = Parameters;
            Frames.Process(inputProcessParameters, outputProcessParameters, peaks.Length, isEnabled, (x, channel) =>
            {
                float level = Math.Abs(x);
                float coefficient = level > peaks[channel] ? p.Attack : p.Release;
                peaks[channel] += coefficient * (level - peaks[channel]);
                float target = peaks[channel] > p.Threshhold ? Math.Min(1, (float)Math.Pow(p.Threshhold / peaks[channel], p.Slope)) : 1;
                coefficient = target < gains[channel] ? p.Attack : p.Release;
                gains[channel] += coefficient * (target - gains[channel]);
                return x * gains[channel];
            });
        }
    }
}

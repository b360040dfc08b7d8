using System;
using SharpDX.XAPO;

namespace XAudio2Controls
{
    public struct ShelvingPeakFilterParams
    {
        /// <summary>
        /// Gain at the centre in dB.
        /// </summary>
        public float G;
        /// <summary>
        /// Centre frequency as a fraction of Nyquist.
        /// </summary>
        public float Fc;
        /// <summary>
        /// Bandwidth in Hz.
        /// </summary>
        public float Q;
    }

    /// <summary>
    /// A second-order peak filter: the input plus (10^(G/20) - 1) times the band around Fc, which a
    /// second-order allpass splits off.
    /// </summary>
    public class ShelvingPeakFilter : AudioProcessorBase<ShelvingPeakFilterParams>
    {
        private double[] xh1;
        private double[] xh2;

        public override void LockForProcess(LockParameters[] inputLockedParameters, LockParameters[] outputLockedParameters)
        {
            base.LockForProcess(inputLockedParameters, outputLockedParameters);
            xh1 = new double[InputFormatLocked.Channels];
            xh2 = new double[InputFormatLocked.Channels];
        }

        public override void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled)
        {
            ShelvingPeakFilterParams p = Parameters;
            double h0 = Math.Pow(10, p.G / 20.0) - 1;
            double t = Math.Tan(Math.PI * p.Q / Fs);
            double c = (t - 1) / (t + 1);
            double d = -Math.Cos(Math.PI * p.Fc);
            Frames.Process(inputProcessParameters, outputProcessParameters, xh1.Length, isEnabled, (x, channel) =>
            {
                double xh = x - d * (1 - c) * xh1[channel] + c * xh2[channel];
                double allpass = -c * xh + d * (1 - c) * xh1[channel] + xh2[channel];
                xh2[channel] = xh1[channel];
                xh1[channel] = xh;
                return (float)(0.5 * h0 * (x - allpass) + x);
            });
        }
    }
}

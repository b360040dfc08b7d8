using System;
using SharpDX.XAPO;

namespace XAudio2Controls
{
    public struct RingModulationParams
    {
        /// <summary>
        /// Hz of the carrier's sweep.
        /// </summary>
        public float ModFreq;
        /// <summary>
        /// Hz of the carrier.
        /// </summary>
        public float RingFreq;
    }

    /// <summary>
    /// The input times a sine carrier at RingFreq, whose frequency is swept by half of itself
    /// either way at ModFreq.
    /// </summary>
    public class RingModulationEffect : AudioProcessorBase<RingModulationParams>
    {
        private double carrierPhase;
        private double sweepPhase;

        public override void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled)
        {
            RingModulationParams p = Parameters;
            int channels = InputFormatLocked.Channels;
            Frames.Process(inputProcessParameters, outputProcessParameters, channels, isEnabled, (x, channel) =>
            {
                float y = (float)(x * Math.Sin(2 * Math.PI * carrierPhase));
                if (channel == channels - 1)
                {
                    carrierPhase = (carrierPhase + p.RingFreq * (1 + 0.5 * Math.Sin(2 * Math.PI * sweepPhase)) / Fs) % 1;
                    sweepPhase = (sweepPhase + p.ModFreq / Fs) % 1;
                }
                return y;
            });
        }
    }
}

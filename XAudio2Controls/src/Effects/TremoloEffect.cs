/*
 * Multiplies each sample by a gain that follows a raised cosine between 1 and 1 - NextIntensity at
 * ModulationFrequency, with one phase shared by all channels.
 */
using System;
using SharpDX.XAPO;

namespace XAudio2Controls
{
    public struct TremoloParams
    {
        /// <summary>
        /// Hz of the gain's swing.
        /// </summary>
        public float ModulationFrequency;
    }

    /// <summary>
    /// A gain swinging between 1 and 1 - NextIntensity at ModulationFrequency.
    /// </summary>
    public class TremoloEffect : AudioProcessorBase<TremoloParams>
    {
        private double phase;

        public override void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled)
        {
            TremoloParams p = Parameters;
            float depth = NextIntensity;
            int channels = InputFormatLocked.Channels;
            Frames.Process(inputProcessParameters, outputProcessParameters, channels, isEnabled, (x, channel) =>
            {
                // At phase 0 the gain is 1 and at phase 0.5 it is 1 - depth.
                float y = (float)(x * (1 - depth * (1 - Math.Cos(2 * Math.PI * phase)) / 2));
                // The phase advances only after the last channel, so all samples of one frame get
                // the same gain; % 1 keeps it in [0, 1).
                if (channel == channels - 1) phase = (phase + p.ModulationFrequency / Fs) % 1;
                return y;
            });
        }
    }
}

using SharpDX;
using SharpDX.Multimedia;
using SharpDX.XAPO;
using System;
using System.Linq;

namespace XAudio2Controls
{
    /// <summary>
    /// This is a base class for creating AudioProcessor CPU implementation
    /// </summary>
    /// <typeparam name="T">The detected parameter type copied from the input pointer.</typeparam>
    public abstract class AudioProcessorBase<T> : SharpDX.XAPO.AudioProcessorBase<T> where T : struct
    {
        protected int Counter;
        private float intensity;
        protected AudioProcessorBase()
        {
            // The class id comes from the open generic type, so every closed AudioProcessorBase<T>
            // registers with the same Clsid. The minimum and maximum buffer counts are both 1,
            // the one input and one output buffer that XAudio2 hands an effect.
            RegistrationProperties = new RegistrationProperties
            {
                Clsid = Utilities.GetGuidFromType(typeof(AudioProcessorBase<>)),
                CopyrightInfo = "Copyright",
                FriendlyName = this.ToString(),
                MaxInputBufferCount = 1,
                MaxOutputBufferCount = 1,
                MinInputBufferCount = 1,
                MinOutputBufferCount = 1,
                Flags = PropertyFlags.Default
            };
        }

        /// <summary>
        /// Sample rate in Hz of the input format that was locked for processing.
        /// </summary>
        protected int Fs
        {
            get
            {
                return InputFormatLocked.SampleRate;
            }
        }

        public float Intensity
        {
            get { return intensity; }
            set { intensity = value; }
        }

        /// <summary>
        /// Intensity is treated as a percentage and scaled to a factor, so 50 gives 0.5 and 100
        /// gives 1.0.
        /// </summary>
        protected float NextIntensity
        {
            get { return Intensity / 100.0f; }
        }
    }
}

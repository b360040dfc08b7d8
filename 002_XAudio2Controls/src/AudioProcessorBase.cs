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
            // registers with the same Clsid. The minimum and maximum buffer counts are both 100,
            // which fixes the count at exactly 100.
            RegistrationProperties = new RegistrationProperties
            {
                Clsid = Utilities.GetGuidFromType(typeof(AudioProcessorBase<>)),
                CopyrightInfo = "Copyright",
                FriendlyName = this.ToString(),
                MaxInputBufferCount = 100,
                MaxOutputBufferCount = 100,
                MinInputBufferCount = 100,
                MinOutputBufferCount = 100,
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

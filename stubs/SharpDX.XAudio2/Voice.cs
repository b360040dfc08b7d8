// Stand-in for the XAudio2 engine's voices, which cannot be had here: they make no sound. A
// source voice only keeps the buffers submitted to it; an effect chain is only locked.
using System;
using SharpDX.Multimedia;
using SharpDX.XAPO;

namespace SharpDX.XAudio2
{
    public abstract class Voice : IDisposable
    {
        private readonly XAudio2 device;

        protected Voice(XAudio2 device, int inputChannels, int inputSampleRate)
        {
            this.device = device;
            VoiceDetails = new VoiceDetails { InputChannelCount = inputChannels, InputSampleRate = inputSampleRate };
            lock (device.Voices)
            {
                device.Voices.Add(this);
            }
        }

        public VoiceDetails VoiceDetails { get; private set; }

        /// <summary>
        /// Locks each effect for processing with this voice's format (32-bit float, one 10 ms
        /// quantum); null clears the chain. Like XAudio2, refuses an effect that does not take
        /// exactly one input and one output buffer.
        /// </summary>
        public void SetEffectChain(params EffectDescriptor[] effects)
        {
            if (effects == null) return;
            LockParameters[] format =
            {
                new LockParameters
                {
                    Format = WaveFormat.CreateIeeeFloatWaveFormat(VoiceDetails.InputSampleRate, VoiceDetails.InputChannelCount),
                    MaxFrameCount = VoiceDetails.InputSampleRate / 100
                }
            };
            foreach (EffectDescriptor effect in effects)
            {
                RegistrationProperties registration = effect.Effect.RegistrationProperties;
                if (registration.MinInputBufferCount != 1 || registration.MaxInputBufferCount != 1 ||
                    registration.MinOutputBufferCount != 1 || registration.MaxOutputBufferCount != 1)
                {
                    throw new ArgumentException("An effect takes exactly one input and one output buffer.");
                }
                effect.Effect.LockForProcess(format, format);
            }
        }

        /// <summary>
        /// Does nothing in this stub, while XAudio2 sets where the voice sends its output, so no
        /// routing is kept.
        /// </summary>
        public void SetOutputVoices(params VoiceSendDescriptor[] outputVoices)
        {
        }

        public void Dispose()
        {
            lock (device.Voices)
            {
                device.Voices.Remove(this);
            }
        }
    }

    public class MasteringVoice : Voice
    {
        public MasteringVoice(XAudio2 device, int inputChannels = 2, int inputSampleRate = 44100)
            : base(device, inputChannels, inputSampleRate)
        {
        }
    }

    public class SubmixVoice : Voice
    {
        public SubmixVoice(XAudio2 device, int inputChannels = 2, int inputSampleRate = 44100)
            : base(device, inputChannels, inputSampleRate)
        {
        }
    }

    /// <summary>
    /// Keeps its submitted buffers queued: with no device nothing plays them out.
    /// </summary>
    public class SourceVoice : Voice
    {
        private int buffersQueued;

        public SourceVoice(XAudio2 device, WaveFormat sourceFormat)
            : base(device, sourceFormat.Channels, sourceFormat.SampleRate)
        {
        }

        internal bool IsStarted { get; private set; }

        public VoiceState State { get { return new VoiceState { BuffersQueued = buffersQueued }; } }

        public void SubmitSourceBuffer(AudioBuffer buffer, uint[] decodedXMWAPacketInfo)
        {
            // The buffer and packet info are ignored and the count only falls on a flush, while
            // XAudio2 plays buffers out and lowers the count as each finishes.
            buffersQueued++;
        }

        public void FlushSourceBuffers()
        {
            buffersQueued = 0;
        }

        public void Start()
        {
            // Only sets a flag read by PerformanceData; XAudio2 would start playback.
            IsStarted = true;
        }

        public void Stop()
        {
            IsStarted = false;
        }
    }

    public struct VoiceDetails
    {
        public int InputChannelCount;
        public int InputSampleRate;
    }

    public struct VoiceState
    {
        public int BuffersQueued;
    }

    public enum BufferFlags
    {
        None = 0,
        EndOfStream = 64
    }

    public class AudioBuffer
    {
        public DataStream Stream { get; set; }
        public int AudioBytes { get; set; }
        public BufferFlags Flags { get; set; }
    }

    public struct VoiceSendDescriptor
    {
        public VoiceSendDescriptor(Voice outputVoice)
        {
        }
    }

    public class EffectDescriptor
    {
        /// <summary>
        /// outputChannelCount is ignored; XAudio2 takes it as the effect's output channel count.
        /// </summary>
        public EffectDescriptor(AudioProcessor effect, int outputChannelCount = 1)
        {
            Effect = effect;
        }

        public AudioProcessor Effect { get; private set; }
    }
}

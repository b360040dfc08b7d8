using System;
using System.IO;
using SharpDX.XAudio2;

namespace ScheduledXAudio2
{
    /// <summary>
    /// One patch's sample: a source voice playing into the patch's own submix voice.
    /// </summary>
    public class PatchHost : IDisposable
    {
        private readonly XAudio2 engine;
        protected SourceVoice Voice;

        public PatchHost(XAudio2 engine)
        {
            this.engine = engine;
            SubMixer = new SubmixVoice(engine);
        }

        public SubmixVoice SubMixer { get; private set; }

        /// <summary>
        /// The loaded sample; null before a load.
        /// </summary>
        public AudioBuffer UNIT { get; private set; }

        public void Load(string path)
        {
            using (FileStream file = File.OpenRead(path))
            {
                Load(file);
            }
        }

        /// <summary>
        /// Reads a RIFF wav and makes a source voice of its format that sends into
        /// <see cref="SubMixer"/>.
        /// </summary>
        public void Load(Stream stream)
        {
            SharpDX.Multimedia.WaveFormat format;
            AudioBuffer unit = DrumPatchLoader.Load(stream, out format);
            if (Voice != null) Voice.Dispose();
            Voice = new SourceVoice(engine, format);
            Voice.SetOutputVoices(new VoiceSendDescriptor(SubMixer));
            UNIT = unit;
        }

        public virtual void Dispose()
        {
            if (Voice != null) Voice.Dispose();
            SubMixer.Dispose();
        }
    }

    public class DrumPatchHost : PatchHost
    {
        public DrumPatchHost(XAudio2 engine)
            : base(engine)
        {
        }

        /// <summary>
        /// Restarts the sample from its start; does nothing without one.
        /// </summary>
        public void Play(AudioBuffer unit)
        {
            if (unit == null) return;
            Voice.Stop();
            Voice.FlushSourceBuffers();
            Voice.SubmitSourceBuffer(unit, null);
            Voice.Start();
        }
    }
}

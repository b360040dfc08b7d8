// Stand-in for the XAudio2 engine, which cannot be had here (no SharpDX.XAudio2 package, no audio
// device). It makes no sound and never calls an effect's Process; it only keeps the voices it made.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SharpDX.XAudio2
{
    /// <summary>
    /// The engine. Counts the voices made on it for <see cref="PerformanceData"/>.
    /// </summary>
    public class XAudio2 : IDisposable
    {
        internal readonly List<Voice> Voices = new List<Voice>();

        public XAudio2()
        {
        }

        public void StartEngine()
        {
        }

        public void StopEngine()
        {
        }

        /// <summary>
        /// Voice counts from the voices made on this engine; the figures a device would measure stay 0.
        /// </summary>
        public PerformanceData PerformanceData
        {
            get
            {
                lock (Voices)
                {
                    return new PerformanceData
                    {
                        TotalSourceVoiceCount = Voices.OfType<SourceVoice>().Count(),
                        ActiveSourceVoiceCount = Voices.OfType<SourceVoice>().Count(v => v.IsStarted),
                        ActiveSubmixVoiceCount = Voices.OfType<SubmixVoice>().Count()
                    };
                }
            }
        }

        public void Dispose()
        {
        }
    }

    public struct PerformanceData
    {
        public long AudioCyclesSinceLastQuery;
        public long TotalCyclesSinceLastQuery;
        public int MinimumCyclesPerQuantum;
        public int MaximumCyclesPerQuantum;
        public int MemoryUsageInBytes;
        public int CurrentLatencyInSamples;
        public int GlitchesSinceEngineStarted;
        public int ActiveSourceVoiceCount;
        public int TotalSourceVoiceCount;
        public int ActiveSubmixVoiceCount;
        public int ActiveResamplerCount;
        public int ActiveMatrixMixCount;
        public int ActiveXmaSourceVoices;
        public int ActiveXmaStreams;
    }
}

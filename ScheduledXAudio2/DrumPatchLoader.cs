using System.IO;
using SharpDX;
using SharpDX.Multimedia;
using SharpDX.XAudio2;

namespace ScheduledXAudio2
{
    /// <summary>
    /// The format and size of a loaded wav.
    /// </summary>
    public struct PatchInfo
    {
        public int PatchSampleRate;
        public int PatchAvgBytesPerSec;
        public int PatchBitsPerSample;
        public int PatchBlockAlign;
        public int PatchChannels;
        public WaveFormatEncoding PatchWaveFormatEncoding;
        public int PatchExtraBytes;
        /// <summary>
        /// Bytes of sample data.
        /// </summary>
        public long PatchSize;
    }

    public static class DrumPatchLoader
    {
        /// <summary>
        /// The wav that <see cref="Load"/> read last, whichever patch it was for.
        /// </summary>
        public static PatchInfo LastLoadedPatchInfo { get; private set; }

        /// <summary>
        /// Reads a RIFF wav into a buffer that plays it once.
        /// </summary>
        public static AudioBuffer Load(Stream stream, out WaveFormat format)
        {
            SoundStream sound = new SoundStream(stream);
            format = sound.Format;
            DataStream data = sound.ToDataStream();
            LastLoadedPatchInfo = new PatchInfo
            {
                PatchSampleRate = format.SampleRate,
                PatchAvgBytesPerSec = format.AverageBytesPerSecond,
                PatchBitsPerSample = format.BitsPerSample,
                PatchBlockAlign = format.BlockAlign,
                PatchChannels = format.Channels,
                PatchWaveFormatEncoding = format.Encoding,
                PatchExtraBytes = format.ExtraSize,
                PatchSize = data.Length
            };
            return new AudioBuffer { Stream = data, AudioBytes = (int)data.Length, Flags = BufferFlags.EndOfStream };
        }
    }
}

/*
 * Writes a 44-byte header with a 16-byte fmt chunk, then a data chunk of zeroed samples, and
 * rewinds the stream so a loader reads it from the first byte.
 */
using System.IO;
using System.Text;

namespace Tests
{
    /// <summary>
    /// Builds a PCM RIFF wav in memory.
    /// </summary>
    internal static class Wav
    {
        public static MemoryStream Build(int sampleRate, short channels, short bitsPerSample, int frames)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Integer division, so 2 channels of 16 bits give 4 bytes per frame.
            short blockAlign = (short)(channels * bitsPerSample / 8);
            int dataBytes = frames * blockAlign;
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // Counts everything after this field: 4 for WAVE, 24 for the fmt chunk and its header,
            // 8 for the data header, so 36 plus the data.
            writer.Write(36 + dataBytes);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            // Format tag 1 marks PCM.
            writer.Write((short)1);
            writer.Write(channels);
            writer.Write(sampleRate);
            writer.Write(sampleRate * blockAlign);
            writer.Write(blockAlign);
            writer.Write(bitsPerSample);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataBytes);
            writer.Write(new byte[dataBytes]);
            stream.Position = 0;
            return stream;
        }
    }
}

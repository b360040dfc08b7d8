/*
 * Returns every sample unchanged while summing the channel mean of each frame into a ring of the
 * last 2048 frames. Process fills the ring under a lock and restarts a stopwatch, so IsPlaying is
 * true only within 200 ms of a buffer; PropertyChanged is raised only when a buffer arrives after
 * such a gap. GetFFTData copies the ring oldest first under the same lock, applies a Hann window,
 * runs the in-place FFT and writes bin magnitudes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using SharpDX.XAPO;

namespace XAudio2Controls
{
    /// <summary>
    /// Passes the audio through unchanged and keeps its last <see cref="FFTSize"/> samples (the
    /// channels mixed) for a spectrum analyzer.
    /// </summary>
    public class GraphingEffect : AudioProcessorBase<GraphingEffect.NoParameters>, ISpectrumPlayer
    {
        /// <summary>
        /// The grapher has no parameters.
        /// </summary>
        public struct NoParameters
        {
        }

        private const int FFTSize = 2048;
        /// <summary>
        /// Frames arriving within this time count as playing.
        /// </summary>
        private static readonly TimeSpan PlayingWindow = TimeSpan.FromMilliseconds(200);
        private readonly float[] history = new float[FFTSize];
        /// <summary>
        /// Slot of the frame being summed; it is always zero when a buffer ends.
        /// </summary>
        private int next;
        private readonly Stopwatch sinceFrames = new Stopwatch();

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsPlaying
        {
            get { return sinceFrames.IsRunning && sinceFrames.Elapsed < PlayingWindow; }
        }

        public override void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled)
        {
            int channels = InputFormatLocked.Channels;
            // Read before the stopwatch restarts, so the event fires only on the change from idle
            // to playing.
            bool wasPlaying = IsPlaying;
            lock (history)
            {
                // true is passed whatever isEnabled is, so the history keeps filling.
                Frames.Process(inputProcessParameters, outputProcessParameters, channels, true, (x, channel) =>
                {
                    // Each channel adds its share, so in stereo samples 0.4 and 0.2 leave 0.3 in
                    // the slot.
                    history[next] += x / channels;
                    if (channel == channels - 1)
                    {
                        next = (next + 1) % FFTSize;
                        // The new slot still holds the frame from 2048 frames ago and is added to
                        // with +=, so it is cleared first.
                        history[next] = 0;
                    }
                    return x;
                });
            }
            sinceFrames.Restart();
            if (!wasPlaying && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("IsPlaying"));
            }
        }

        /// <summary>
        /// Fills <paramref name="fftDataBuffer"/> with the magnitudes of the first bins of the
        /// Hann-windowed FFT of the last samples.
        /// </summary>
        public bool GetFFTData(float[] fftDataBuffer)
        {
            double[] re = new double[FFTSize];
            double[] im = new double[FFTSize];
            lock (history)
            {
                for (int i = 0; i < FFTSize; i++)
                {
                    // Hann window, 0 at both ends and 1 in the middle.
                    double window = 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / (FFTSize - 1));
                    // Starting at next + 1 reads the oldest frame first; the last read is slot
                    // next, which holds 0.
                    re[i] = history[(next + 1 + i) % FFTSize] * window;
                }
            }
            FFT(re, im);
            for (int k = 0; k < fftDataBuffer.Length && k < FFTSize / 2; k++)
            {
                // Scaled by 2/N; with the Hann window halving the sum, a sine of amplitude A
                // centred on a bin reads about A/2. Only bins below Nyquist are written.
                fftDataBuffer[k] = (float)(2 * Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / FFTSize);
            }
            return true;
        }

        public int GetFFTFrequencyIndex(int frequency)
        {
            // Bin = f times 2048 / Fs, truncated: 1000 Hz at 48000 gives 42. The long keeps the
            // product from overflowing int.
            return (int)((long)frequency * FFTSize / Fs);
        }

        /// <summary>
        /// In-place radix-2 FFT.
        /// </summary>
        private static void FFT(double[] re, double[] im)
        {
            int n = re.Length;
            // Puts the array in bit-reversed index order, which needs a power-of-two length; at n
            // = 8, i = 1 pairs with j = 4.
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    (re[i], re[j]) = (re[j], re[i]);
                    (im[i], im[j]) = (im[j], im[i]);
                }
            }
            // Butterfly stages of length 2, 4, ... n, each combining halves with the twiddle
            // e^(-2πik/length).
            for (int length = 2; length <= n; length <<= 1)
            {
                for (int k = 0; k < length / 2; k++)
                {
                    double wr = Math.Cos(-2 * Math.PI * k / length);
                    double wi = Math.Sin(-2 * Math.PI * k / length);
                    for (int a = k; a < n; a += length)
                    {
                        int b = a + length / 2;
                        double tr = re[b] * wr - im[b] * wi;
                        double ti = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - tr;
                        im[b] = im[a] - ti;
                        re[a] += tr;
                        im[a] += ti;
                    }
                }
            }
        }
    }
}

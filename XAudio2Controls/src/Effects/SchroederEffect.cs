/*
 * A Schroeder reverb on each channel: four feedback combs in parallel, the mean of their outputs
 * passed through two allpasses in series, then mixed with the dry input by f. LockForProcess
 * builds one delay line per channel for every comb and allpass length at the locked sample rate,
 * so it must run before Process. Process then reads and writes those lines once per sample, and
 * DelayMs scales every delay together within the lengths the lines were built for.
 */
using System;
using System.Linq;
using SharpDX.XAPO;

namespace XAudio2Controls
{
    /// <summary>
    /// Dial fractions 0 - 1.
    /// </summary>
    public struct SchroederParams
    {
        public float CombGain;
        public float AllpassGain;
        /// <summary>
        /// The reverb's share of the output.
        /// </summary>
        public float f;
        /// <summary>
        /// The delays as a fraction of their longest lengths.
        /// </summary>
        public float DelayMs;
    }

    /// <summary>
    /// Schroeder's reverb: four feedback combs in parallel, their mean through two allpasses in
    /// series, mixed with the dry signal.
    /// </summary>
    public class SchroederEffect : AudioProcessorBase<SchroederParams>
    {
        /// <summary>
        /// Full comb lengths in seconds; at 8000 Hz the shortest, 0.0297 s, is 237.6 samples.
        /// </summary>
        private static readonly double[] CombSeconds = { 0.0297, 0.0371, 0.0411, 0.0437 };
        private static readonly double[] AllpassSeconds = { 0.0050, 0.0017 };
        private DelayLine[][] combs;
        private DelayLine[][] allpasses;

        public override void LockForProcess(LockParameters[] inputLockedParameters, LockParameters[] outputLockedParameters)
        {
            base.LockForProcess(inputLockedParameters, outputLockedParameters);
            // Each channel gets its own line for each length, so channels never share echo state;
            // at 48000 Hz the 0.0437 s comb spans 2097.6 samples.
            combs = CombSeconds.Select(seconds => DelayLine.PerChannel(InputFormatLocked.Channels, seconds, Fs)).ToArray();
            allpasses = AllpassSeconds.Select(seconds => DelayLine.PerChannel(InputFormatLocked.Channels, seconds, Fs)).ToArray();
        }

        public override void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled)
        {
            // Copying the struct once gives every sample of this buffer the same settings, even if
            // Parameters is replaced during the call.
            SchroederParams p = Parameters;
            Frames.Process(inputProcessParameters, outputProcessParameters, InputFormatLocked.Channels, isEnabled, (x, channel) =>
            {
                float wet = 0;
                for (int i = 0; i < combs.Length; i++)
                {
                    // The echo is read before this sample is written, so the write holds the input
                    // plus CombGain times that echo; each trip round the loop scales it again
                    // (0.8, 0.64, ...).
                    float delayed = combs[i][channel].Read(p.DelayMs * CombSeconds[i] * Fs);
                    combs[i][channel].Write(x + p.CombGain * delayed);
                    // Dividing by the comb count makes wet the mean of the combs rather than their
                    // sum.
                    wet += delayed / combs.Length;
                }
                for (int i = 0; i < allpasses.Length; i++)
                {
                    float delayed = allpasses[i][channel].Read(p.DelayMs * AllpassSeconds[i] * Fs);
                    float w = wet + p.AllpassGain * delayed;
                    allpasses[i][channel].Write(w);
                    // Allpass form: w goes into the line, and the output is the delayed value
                    // minus AllpassGain times w.
                    wet = delayed - p.AllpassGain * w;
                }
                // With empty lines the first output is only the dry part, (1 - f) times x: 0.5 for
                // an impulse at f 0.5.
                return (1 - p.f) * x + p.f * wet;
            });
        }
    }
}

/*
 * xUnit tests that drive each effect the way the engine would. Run locks an effect once with a
 * mono 32-bit float format at the given rate, then passes each block through Process in turn using
 * unmanaged buffers and joins the outputs, so delay and phase state carries from block to block.
 * Impulse, Sine, AssertEchoes and Peak build inputs and check outputs at sample level, and each
 * test's settings are chosen so the expected samples follow from simple arithmetic.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using SharpDX.Multimedia;
using SharpDX.XAPO;
using SharpDX.XAudio2;
using XAudio2Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Plays XAudio2's part: locks an effect with a mono float format and processes buffers.
    /// </summary>
    public class EffectTests
    {
        private static float[] Run(AudioProcessor effect, int fs, bool isEnabled, params float[][] blocks)
        {
            // MaxFrameCount is one second of frames, so every block used here fits.
            LockParameters[] format = { new LockParameters { Format = WaveFormat.CreateIeeeFloatWaveFormat(fs, 1), MaxFrameCount = fs } };
            effect.LockForProcess(format, format);
            return blocks.SelectMany(block =>
            {
                // Four bytes per sample, one 32-bit float per mono frame.
                IntPtr input = Marshal.AllocHGlobal(block.Length * 4);
                IntPtr output = Marshal.AllocHGlobal(block.Length * 4);
                Marshal.Copy(block, 0, input, block.Length);
                effect.Process(new[] { new BufferParameters { Buffer = input, ValidFrameCount = block.Length } },
                    new[] { new BufferParameters { Buffer = output } }, isEnabled);
                float[] result = new float[block.Length];
                Marshal.Copy(output, result, 0, block.Length);
                Marshal.FreeHGlobal(input);
                Marshal.FreeHGlobal(output);
                return result;
            }).ToArray();
        }

        private static float[] Impulse(int length)
        {
            float[] signal = new float[length];
            signal[0] = 1;
            return signal;
        }

        private static float[] Sine(double frequency, int fs, int length, float amplitude = 1)
        {
            return Enumerable.Range(0, length).Select(n => (float)(amplitude * Math.Sin(2 * Math.PI * frequency * n / fs))).ToArray();
        }

        /// <summary>
        /// Asserts the output is <paramref name="expected"/> at the given samples and silent elsewhere.
        /// </summary>
        private static void AssertEchoes(float[] output, params (int At, float Level)[] expected)
        {
            for (int n = 0; n < output.Length; n++)
            {
                // Samples with no expected entry must be 0; the first entry for a sample wins.
                float level = expected.Where(e => e.At == n).Select(e => e.Level).DefaultIfEmpty(0).First();
                // A tolerance of 1e-4 absorbs float rounding.
                Assert.True(Math.Abs(output[n] - level) < 1e-4, $"sample {n}: {output[n]}, expected {level}");
            }
        }

        private static float Peak(float[] signal, int from)
        {
            // Skipping the first samples leaves out the settling before the effect reaches a
            // steady level.
            return signal.Skip(from).Max(Math.Abs);
        }

        [Fact]
        public void ChorusAddsTheDelayedVoiceAndFeedsItBack()
        {
            ChorusEffect chorus = new ChorusEffect { Parameters = new ChorusParams { DelayMS = 0.01f, Feedback = 0.5f, Rate = 0, Voices = 1 } };
            // 0.01 at 8000 Hz puts the copy 80 samples late; feedback 0.5 halves each later echo,
            // 1 at 80 becoming 0.5 at 160 and 0.25 at 240.
            AssertEchoes(Run(chorus, 8000, true, Impulse(300)), (0, 1), (80, 1), (160, 0.5f), (240, 0.25f));
        }

        [Fact]
        public void FlangerAddsOneCopyAtTheDelay()
        {
            FlangerEffect flanger = new FlangerEffect { Parameters = new FlangerParams { DelayMS = 0.01f, Feedback = 0, Rate = 0 } };
            AssertEchoes(Run(flanger, 8000, true, Impulse(300)), (0, 1), (80, 1));
        }

        [Fact]
        public void VibratoOutputsOnlyTheDelayedInput()
        {
            DelayVibratoEffect vibrato = new DelayVibratoEffect { Parameters = new DelayVibratoParams { ModFreq = 0, DelayMS = 5 } };
            // 5 ms at 8000 Hz is 40 samples, and no dry signal is expected at 0.
            AssertEchoes(Run(vibrato, 8000, true, Impulse(100)), (40, 1));
        }

        [Fact]
        public void TremoloGainSwingsAtTheRateWithTheIntensityAsDepth()
        {
            TremoloEffect tremolo = new TremoloEffect { Parameters = new TremoloParams { ModulationFrequency = 10 }, Intensity = 50 };
            // 10 Hz at 1000 Hz is one swing per 100 samples, so sample 50 is mid-swing, where the
            // gain is lowest, and samples 0 and 100 are at 1.
            float[] output = Run(tremolo, 1000, true, Enumerable.Repeat(1f, 200).ToArray());
            Assert.Equal(1, output[0], 4);
            Assert.Equal(0.5f, output[50], 4);
            Assert.Equal(1, output[100], 4);
            Assert.Equal(0.5f, output.Min(), 4);
        }

        [Fact]
        public void RingModulatorTurnsAConstantIntoTheCarrier()
        {
            RingModulationEffect ring = new RingModulationEffect { Parameters = new RingModulationParams { ModFreq = 0, RingFreq = 440 } };
            float[] output = Run(ring, 8000, true, Enumerable.Repeat(0.5f, 400).ToArray());
            float[] carrier = Sine(440, 8000, 400, 0.5f);
            // With ModFreq 0 the sweep sine stays 0, so the carrier stays at 440 Hz and 0.5 times
            // it is 0.5 sin(2π·440·n/8000); three decimals allow for the running phase sum.
            Assert.All(Enumerable.Range(0, 400), n => Assert.Equal(carrier[n], output[n], 3));
        }

        [Fact]
        public void LimiterBringsALoudSignalDownToTheThresholdAndLeavesAQuietOne()
        {
            LimiterParams parameters = new LimiterParams { Slope = 1, Attack = 0.5f, Release = 0.5f, Threshhold = 0.5f };
            // Full-scale ±1 alternating; the peak is taken from sample 200, after the attack has
            // settled.
            float[] loud = Enumerable.Range(0, 300).Select(n => n % 2 == 0 ? 1f : -1f).ToArray();
            Assert.Equal(0.5f, Peak(Run(new LimiterEffect { Parameters = parameters }, 1000, true, loud), 200), 2);

            float[] quiet = loud.Select(x => x * 0.2f).ToArray();
            // At 0.2, below the 0.5 threshold, the output must match exactly.
            Assert.Equal(quiet, Run(new LimiterEffect { Parameters = parameters }, 1000, true, quiet));
        }

        [Fact]
        public void SchroederLeavesADecayingTailAfterAnImpulse()
        {
            SchroederEffect reverb = new SchroederEffect { Parameters = new SchroederParams { CombGain = 0.8f, AllpassGain = 0.7f, f = 0.5f, DelayMs = 1 } };
            float[] output = Run(reverb, 8000, true, Impulse(8000));
            // Sum of squares over a range of samples.
            Func<int, int, double> energy = (from, to) => output.Skip(from).Take(to - from).Sum(x => x * x);
            Assert.Equal(0.5f, output[0], 4);
            Assert.True(energy(800, 2400) > 1e-3);
            Assert.True(energy(4800, 6400) > 0);
            // The tail from 0.6 to 0.8 s must carry under a tenth of the energy from 0.1 to 0.3 s.
            Assert.True(energy(4800, 6400) < energy(800, 2400) / 10);
        }

        [Fact]
        public void PeakFilterBoostsTheBandAtFcByGAndLeavesAFarSine()
        {
            ShelvingPeakFilterParams parameters = new ShelvingPeakFilterParams { G = 12, Fc = 0.25f, Q = 1000 };
            // Fc 0.25 of Nyquist at 48000 Hz is 6000 Hz; there the allpass output is the input
            // negated, so the filter gives 10^(12/20) ≈ 3.98 times the input, near 0.4 from 0.1.
            float atFc = Peak(Run(new ShelvingPeakFilter { Parameters = parameters }, 48000, true, Sine(6000, 48000, 4800, 0.1f)), 2400);
            Assert.Equal(12, 20 * Math.Log10(atFc / 0.1), 0);
            float far = Peak(Run(new ShelvingPeakFilter { Parameters = parameters }, 48000, true, Sine(200, 48000, 4800, 0.1f)), 2400);
            // 200 Hz lies far outside the 1000 Hz band, so its level must stay within half a dB.
            Assert.InRange(20 * Math.Log10(far / 0.1), -0.5, 0.5);
        }

        [Fact]
        public void DisabledEffectsPassTheirInputThrough()
        {
            float[] input = Sine(300, 8000, 400);
            AudioProcessor[] effects =
            {
                new ChorusEffect { Parameters = new ChorusParams { DelayMS = 0.01f, Feedback = 0.5f, Rate = 1, Voices = 2 } },
                new FlangerEffect { Parameters = new FlangerParams { DelayMS = 0.01f, Rate = 1 } },
                new DelayVibratoEffect { Parameters = new DelayVibratoParams { ModFreq = 5, DelayMS = 5 } },
                new TremoloEffect { Parameters = new TremoloParams { ModulationFrequency = 10 }, Intensity = 100 },
                new RingModulationEffect { Parameters = new RingModulationParams { ModFreq = 1, RingFreq = 440 } },
                new LimiterEffect { Parameters = new LimiterParams { Slope = 1, Attack = 0.5f, Release = 0.5f, Threshhold = 0.1f } },
                new SchroederEffect { Parameters = new SchroederParams { CombGain = 0.8f, AllpassGain = 0.7f, f = 1, DelayMs = 1 } },
                new ShelvingPeakFilter { Parameters = new ShelvingPeakFilterParams { G = 12, Fc = 0.1f, Q = 500 } }
            };
            foreach (AudioProcessor effect in effects)
            {
                // Each effect must change the sine when enabled, so the equality below shows a
                // pass-through rather than settings that do nothing.
                Assert.NotEqual(input, Run(effect, 8000, true, input));
                Assert.Equal(input, Run(effect, 8000, false, input));
            }
        }

        [Fact]
        public void AnEffectGoesOnAVoiceChainLockedWithTheVoiceFormat()
        {
            ChorusEffect chorus = new ChorusEffect();
            // Setting the chain locks the chorus with the voice's own format.
            new SubmixVoice(new XAudio2(), 2, 48000).SetEffectChain(new EffectDescriptor(chorus));
            Assert.Equal(48000, chorus.InputFormatLocked.SampleRate);
        }

        [Fact]
        public void DelayedCopyCrossesTheBufferEdge()
        {
            FlangerEffect flanger = new FlangerEffect { Parameters = new FlangerParams { DelayMS = 0.01f, Feedback = 0, Rate = 0 } };
            // The echo at 80 falls in the second, silent block, so the delay state must survive
            // between Process calls.
            AssertEchoes(Run(flanger, 8000, true, Impulse(50), new float[100]), (0, 1), (80, 1));
        }
    }
}

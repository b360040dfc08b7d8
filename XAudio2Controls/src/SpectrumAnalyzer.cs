/*
 * A WPF control that draws a spectrum as bars with peak marks. Registering a player starts a 25 ms
 * timer; on each tick, once the template canvas exists and the player reports playing, it fetches
 * half the FFT size of magnitudes, takes the largest bin in each group as a bar's level and scales
 * it to the canvas height. The bars and the peak state are rebuilt whenever BarCount changes. A
 * peak mark jumps up with its bar, holds for PeakFallDelay ticks, then sinks a fiftieth of the
 * height per tick, never below the bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace XAudio2Controls
{
    /// <summary>
    /// Draws <see cref="BarCount"/> bars of a registered player's spectrum, each with a peak mark
    /// that holds for <see cref="PeakFallDelay"/> frames and then falls. The template must supply
    /// the Canvas PART_SpectrumCanvas.
    /// </summary>
    public class SpectrumAnalyzer : Control
    {
        /// <summary>
        /// One tick is the frame PeakFallDelay counts, so 10 frames hold a peak for 250 ms.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(25) };
        private ISpectrumPlayer player;
        private float[] fftData;
        private Rectangle[] bars;
        private Rectangle[] peaks;
        private double[] peakHeights;
        private int[] peakHolds;

        static SpectrumAnalyzer()
        {
            // Makes WPF look up the default style keyed by this type, which must supply the
            // template holding PART_SpectrumCanvas.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SpectrumAnalyzer), new FrameworkPropertyMetadata(typeof(SpectrumAnalyzer)));
        }

        public SpectrumAnalyzer()
        {
            timer.Tick += Timer_Tick;
        }

        public FFTDataSize FFTComplexity { get; set; } = FFTDataSize.FFT2048;

        public int BarCount { get; set; } = 32;

        public double BarSpacing { get; set; } = 1;

        /// <summary>
        /// Frames a peak mark holds before it falls.
        /// </summary>
        public int PeakFallDelay { get; set; } = 10;

        public BarHeightScalingStyles BarHeightScaling { get; set; } = BarHeightScalingStyles.Decibel;

        /// <summary>
        /// Shows this player's spectrum from now on.
        /// </summary>
        public void RegisterSoundPlayer(ISpectrumPlayer soundPlayer)
        {
            player = soundPlayer;
            // Nothing draws before the first registration; a later call replaces the player.
            timer.Start();
        }

        private Canvas SpectrumCanvas
        {
            get { return GetTemplateChild("PART_SpectrumCanvas") as Canvas; }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            Canvas canvas = SpectrumCanvas;
            // Before the template is applied, or while the player is idle, the tick changes
            // nothing and the last drawing stays.
            if (canvas == null || player == null || !player.IsPlaying) return;
            // 2048 points give 1024 magnitudes.
            if (fftData == null || fftData.Length != (int)FFTComplexity / 2) fftData = new float[(int)FFTComplexity / 2];
            if (bars == null || bars.Length != BarCount) CreateBars(canvas);
            player.GetFFTData(fftData);

            // Bars share the width left after the gaps: 330 px, 32 bars and spacing 1 give (330 -
            // 31) / 32 ≈ 9.34 px.
            double width = Math.Max(0, (canvas.ActualWidth - BarSpacing * (BarCount - 1)) / BarCount);
            // 1024 bins over 32 bars gives 32 bins each; with more bars than bins each bar takes
            // one bin, and bars past the last bin stay at level 0.
            int binsPerBar = Math.Max(1, fftData.Length / BarCount);
            for (int i = 0; i < BarCount; i++)
            {
                float level = 0;
                for (int k = i * binsPerBar; k < (i + 1) * binsPerBar && k < fftData.Length; k++)
                {
                    level = Math.Max(level, fftData[k]);
                }
                double height = Scale(level) * canvas.ActualHeight;
                if (height >= peakHeights[i])
                {
                    peakHeights[i] = height;
                    peakHolds[i] = PeakFallDelay;
                }
                else if (peakHolds[i] > 0) peakHolds[i]--;
                else peakHeights[i] = Math.Max(height, peakHeights[i] - canvas.ActualHeight / 50);

                double left = i * (width + BarSpacing);
                Place(bars[i], left, width, canvas.ActualHeight - height, height);
                // The mark is 2 px tall and sits just above the peak height.
                Place(peaks[i], left, width, canvas.ActualHeight - peakHeights[i] - 2, 2);
            }
        }

        /// <summary>
        /// A magnitude as a share of the full height.
        /// </summary>
        private double Scale(float level)
        {
            switch (BarHeightScaling)
            {
                case BarHeightScalingStyles.Decibel:
                    // -90 dB and below show nothing, 0 dB the full height.
                    return Math.Min(1, Math.Max(0, (20 * Math.Log10(Math.Max(level, 1e-9)) + 90) / 90));
                case BarHeightScalingStyles.Sqrt:
                    // A level of 0.25 fills half the height.
                    return Math.Min(1, Math.Sqrt(level));
                default:
                    return Math.Min(1, level);
            }
        }

        private void CreateBars(Canvas canvas)
        {
            // Clears everything on the canvas and starts the peak heights and holds at 0.
            canvas.Children.Clear();
            bars = new Rectangle[BarCount];
            peaks = new Rectangle[BarCount];
            peakHeights = new double[BarCount];
            peakHolds = new int[BarCount];
            for (int i = 0; i < BarCount; i++)
            {
                bars[i] = new Rectangle { Fill = Brushes.LimeGreen };
                peaks[i] = new Rectangle { Fill = Brushes.White };
                canvas.Children.Add(bars[i]);
                canvas.Children.Add(peaks[i]);
            }
        }

        private static void Place(Rectangle rectangle, double left, double width, double top, double height)
        {
            Canvas.SetLeft(rectangle, left);
            Canvas.SetTop(rectangle, top);
            rectangle.Width = width;
            rectangle.Height = height;
        }
    }
}

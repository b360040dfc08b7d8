using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SynergyControls
{
    /// <summary>
    /// One bar of a patch's pattern: BeatsPerMeasure × EqualsOneBeat steps, each on (1) or off (0).
    /// The template's PART_Steps panel shows a toggle per step.
    /// </summary>
    public class RhythmButtonBar : Control
    {
        private int beatsPerMeasure;
        private int equalsOneBeat;

        static RhythmButtonBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RhythmButtonBar), new FrameworkPropertyMetadata(typeof(RhythmButtonBar)));
        }

        /// <summary>
        /// A new bar takes the current rhythm settings.
        /// </summary>
        /// <param name="owner">The patch the bar belongs to.</param>
        public RhythmButtonBar(int barId, int phraseId, object owner)
        {
            Owner = owner;
            beatsPerMeasure = RhythmSettingsControl.Instance.BeatsPerMeasure;
            equalsOneBeat = RhythmSettingsControl.Instance.EqualsOneBeat;
            Pattern = new int[beatsPerMeasure * equalsOneBeat];
        }

        public object Owner { get; private set; }

        public int[] Pattern { get; private set; }

        public int BeatsPerMeasure
        {
            get { return beatsPerMeasure; }
            set { beatsPerMeasure = value; ResizePattern(); }
        }

        public int EqualsOneBeat
        {
            get { return equalsOneBeat; }
            set { equalsOneBeat = value; ResizePattern(); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ShowSteps();
        }

        /// <summary>
        /// Keeps the steps that still fit.
        /// </summary>
        private void ResizePattern()
        {
            int[] pattern = new int[beatsPerMeasure * equalsOneBeat];
            Array.Copy(Pattern, pattern, Math.Min(Pattern.Length, pattern.Length));
            Pattern = pattern;
            ShowSteps();
        }

        private void ShowSteps()
        {
            Panel steps = GetTemplateChild("PART_Steps") as Panel;
            if (steps == null) return;
            steps.Children.Clear();
            for (int i = 0; i < Pattern.Length; i++)
            {
                int step = i;
                ToggleButton toggle = new ToggleButton { IsChecked = Pattern[i] == 1, Width = 18, Height = 18, Margin = new Thickness(1) };
                toggle.Click += (sender, e) => Pattern[step] = toggle.IsChecked == true ? 1 : 0;
                steps.Children.Add(toggle);
            }
        }
    }
}

/*
 * Exposes a time signature as two integer dependency properties, BeatsPerMeasure and
 * EqualsOneBeat, which are edited through two combo boxes from the control's template.
 * OnApplyTemplate fills each box with the members of an enum, preselects a default and then
 * attaches a handler that copies the chosen value into the matching property. Each property's
 * change callback raises NotifyPropertyChanged with that property's name. One shared instance is
 * reachable through Instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using SynergyLib;

namespace SynergyControls
{
    public class RhythmSettingsControl : SettingsUpdaterBase
    {
        #region Singleton
        /// <summary>
        /// Created on the first read of Instance; later reads return the same object.
        /// </summary>
        private static RhythmSettingsControl instance;
        public static RhythmSettingsControl Instance
        {
            get
            {
                if (instance == null)
                    instance = new RhythmSettingsControl();
                return instance;
            }
        }
        #endregion Singleton

        #region Control Properties
        private ComboBox numerator;
        private ComboBox denominator;

        /// <summary>
        /// Defaults to 4, and each change runs BeatsPerMeasureChanged.
        /// </summary>
        public static readonly DependencyProperty BeatsPerMeasureProperty =
          DependencyProperty.Register("BeatsPerMeasure",
          typeof(int),
          typeof(RhythmSettingsControl),
          new PropertyMetadata(4, BeatsPerMeasureChanged));

        /// <summary>
        /// The as cast makes this ignore any object that is not a RhythmSettingsControl instead of
        /// throwing; otherwise it forwards the change to NotifyPropertyChanged.
        /// </summary>
        static void BeatsPerMeasureChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            RhythmSettingsControl ct = dependency as RhythmSettingsControl;
            if (ct != null)
            {
                ct.NotifyPropertyChanged("BeatsPerMeasure");
            }
        }

        [System.ComponentModel.Category("Common")]
        public int BeatsPerMeasure
        {
            get { return (int)GetValue(BeatsPerMeasureProperty); }
            // Protected, so only this class or a subclass writes it, here through the selection
            // handler.
            protected set { SetValue(BeatsPerMeasureProperty, value); }
        }

        public static readonly DependencyProperty EqualsOneBeatProperty =
          DependencyProperty.Register("EqualsOneBeat",
          typeof(int),
          typeof(RhythmSettingsControl),
          new PropertyMetadata(4, EqualsOneBeatChanged));

        static void EqualsOneBeatChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            RhythmSettingsControl ct = dependency as RhythmSettingsControl;
            if (ct != null)
            {
                ct.NotifyPropertyChanged("EqualsOneBeat");
            }
        }

        [System.ComponentModel.Category("Common")]
        public int EqualsOneBeat
        {
            get { return (int)GetValue(EqualsOneBeatProperty); }
            protected set { SetValue(EqualsOneBeatProperty, value); }
        }
        #endregion Control Properties

        static RhythmSettingsControl()
        {
            // Sets the default style key to this type so WPF looks up a template for it; that
            // template must supply the two combo boxes.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RhythmSettingsControl), new FrameworkPropertyMetadata(typeof(RhythmSettingsControl)));
        }

        #region Event Handlers
        public override void OnApplyTemplate()
        {
            // The template needs a ComboBox part with this name; otherwise as yields null and the
            // next line throws.
            numerator = GetTemplateChild("NumeratorComboBox") as ComboBox;
            numerator.ItemsSource = Enum.GetValues(typeof(BeatsPerMeasureEnum));

            denominator = GetTemplateChild("DenominatorComboBox") as ComboBox;
            denominator.ItemsSource = Enum.GetValues(typeof(EqualsOneBeatEnum));

            // The selection is set before the handler is attached, so this first choice does not
            // write BeatsPerMeasure, which keeps its metadata default of 4 until the user changes
            // it.
            numerator.SelectedItem = BeatsPerMeasureEnum.quadruple;
            numerator.SelectionChanged += new SelectionChangedEventHandler(numerator_SelectionChanged);

            denominator.SelectedItem = EqualsOneBeatEnum.simple;
            denominator.SelectionChanged += new SelectionChangedEventHandler(denominator_SelectionChanged);

        }

        private void denominator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no SelectedValuePath set, SelectedValue is the selected enum member itself,
            // unboxed here to int.
            this.EqualsOneBeat = (int)denominator.SelectedValue;
        }

        private void numerator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.BeatsPerMeasure = (int)numerator.SelectedValue;
        }
        #endregion Event Handlers
    }
}

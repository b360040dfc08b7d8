/*
 * Holds a tempo as a dependency property, 120 by default, and turns each change, whether from the
 * template's slider or from code, into a PropertyChanged event named "BPM". Listeners can then
 * follow the tempo through INotifyPropertyChanged without a WPF binding.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SynergyControls
{
    /// <summary>
    /// The tempo in beats per minute; its template holds a slider bound to <see cref="BPM"/>.
    /// </summary>
    public class BPM_Slider : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty BPMProperty =
            DependencyProperty.Register("BPM", typeof(double), typeof(BPM_Slider), new PropertyMetadata(120.0, BPMChanged));

        /// <summary>
        /// WPF calls this only when the stored value actually changes, so setting the same BPM
        /// again raises nothing.
        /// </summary>
        private static void BPMChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            BPM_Slider slider = dependency as BPM_Slider;
            // Skips the raise while nobody has subscribed.
            if (slider != null && slider.PropertyChanged != null)
            {
                slider.PropertyChanged(slider, new PropertyChangedEventArgs("BPM"));
            }
        }

        [Category("Common")]
        public double BPM
        {
            get { return (double)GetValue(BPMProperty); }
            set { SetValue(BPMProperty, value); }
        }

        /// <summary>
        /// Points the control at the default style keyed by its own type.
        /// </summary>
        static BPM_Slider()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BPM_Slider), new FrameworkPropertyMetadata(typeof(BPM_Slider)));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

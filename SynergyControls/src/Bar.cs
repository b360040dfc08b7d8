using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SynergyControls
{
    /// <summary>
    /// One bar's mark on the sequencer. One bar at a time is highlighted.
    /// </summary>
    public class Bar : Control
    {
        private static Bar selected;

        static Bar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Bar), new FrameworkPropertyMetadata(typeof(Bar)));
        }

        /// <summary>
        /// Highlights this bar and returns the bar highlighted before to its style's colour.
        /// </summary>
        public void Select()
        {
            if (selected != null)
            {
                selected.ClearValue(BackgroundProperty);
            }
            Background = Brushes.Orange;
            selected = this;
        }
    }
}

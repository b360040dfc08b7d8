using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SynergyControls
{
    /// <summary>
    /// Base of the controls whose settings the program listens to through PropertyChanged.
    /// </summary>
    public abstract class SettingsUpdaterBase : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// The template's root element, named "LayoutRoot"; null before the template is applied.
        /// </summary>
        protected FrameworkElement ResourceRoot
        {
            get
            {
                return GetTemplateChild("LayoutRoot") as FrameworkElement;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}

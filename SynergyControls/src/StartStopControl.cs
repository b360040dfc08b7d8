/*
 * A start/stop metronome control whose template buttons switch the MetronomeIsEnabled dependency
 * property. OnApplyTemplate looks up named parts under ResourceRoot, hooks their Click events and
 * publishes the same handlers as OnInvoker and OffInvoker, so code can trigger play or stop
 * without a click. Each value change runs OnOffToggle, which passes the property name to the base
 * NotifyPropertyChanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace SynergyControls
{
    public class StartStopControl : SettingsUpdaterBase
    {
        #region StartStopControl Singleton
        private static StartStopControl instance;
        /// <summary>
        /// The first access creates the control and later accesses return that object, though the
        /// public constructor still allows other instances.
        /// </summary>
        public static StartStopControl Instance { get { if (instance == null) instance = new StartStopControl(); return instance; } }
        #endregion

        private Button ButtonPlay;
        private Button ButtonStop;

        public delegate void OnDelegate(object sender, RoutedEventArgs e);
        public delegate void OffDelegate(object sender, RoutedEventArgs e);

        public OnDelegate OnInvoker { get; protected set; }
        public OffDelegate OffInvoker { get; protected set; }

        /// <summary>
        /// No default value is given, so the property starts false; OnOffToggle is called only when
        /// the value actually changes.
        /// </summary>
        public static readonly DependencyProperty MetronomeIsEnabledProperty =
            DependencyProperty.Register("MetronomeIsEnabled",
            typeof(bool),
            typeof(StartStopControl),
            new PropertyMetadata(OnOffToggle));

        //This is called whenever MetronomeIsEnabled changes on our custom control.
        private static void OnOffToggle(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            // The cast yields null for any other object type, which is then ignored.
            var controlElement = dependency as StartStopControl;

            if (controlElement != null)
            {
                controlElement.NotifyPropertyChanged("MetronomeIsEnabled");
            }
        }

        public bool MetronomeIsEnabled
        {
            get { return (bool)GetValue(MetronomeIsEnabledProperty); }
            set { SetValue(MetronomeIsEnabledProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            // The null check keeps a repeated template application from attaching a second Click
            // handler.
            if (ButtonPlay == null)
            {
                ButtonPlay = ResourceRoot.FindName("PART_ButtonPlay") as Button;

                if (ButtonPlay != null)
                {
                    ButtonPlay.Click += ButtonPlay_Click;
                    // OnInvoker stays null until a PART_ButtonPlay part is found.
                    OnInvoker = ButtonPlay_Click;
                }
            }

            if (ButtonStop == null)
            {
                ButtonStop = ResourceRoot.FindName("PART_ButtonStop") as Button;

                if (ButtonStop != null)
                {
                    ButtonStop.Click += ButtonStop_Click;
                    OffInvoker = ButtonStop_Click;
                }
            }
        }

        static StartStopControl()
        {
            // Makes the control use the default style keyed to its own type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(StartStopControl),
                new FrameworkPropertyMetadata(typeof(StartStopControl)));
        }

        public StartStopControl()
        {
        }

        private void ButtonStop_Click(object sender, RoutedEventArgs e)
        {
            // Setting the property only when it is true means a stop while stopped writes nothing.
            if (MetronomeIsEnabled)
            {
                MetronomeIsEnabled = false;
            }
        }

        private void ButtonPlay_Click(object sender, RoutedEventArgs e)
        {
            if (!MetronomeIsEnabled)
            {
                MetronomeIsEnabled = true;
            }
        }
    }
}

using System.ComponentModel;
using SharpDX.XAudio2;

namespace ScheduledXAudio2
{
    /// <summary>
    /// The program's one front to the XAudio2 engine and its clock. The program calls
    /// <see cref="Initialize"/> and hands in the notifiers before any control reads them.
    /// </summary>
    public static class XA2IOFront
    {
        private static INotifyPropertyChanged onOffNotifier;

        public static XAudio2 Engine { get; private set; }

        public static MasteringVoice MasterAccessor { get; private set; }

        public static Clock Scheduler { get { return Clock.Instance; } }

        /// <summary>
        /// True while the engine is started.
        /// </summary>
        public static bool IsRunning { get; private set; }

        /// <summary>
        /// True while the clock dispatches messages.
        /// </summary>
        public static bool IsReceiving { get { return Scheduler.IsRunning; } }

        /// <summary>
        /// Each change it reports flips the engine and the clock on or off.
        /// </summary>
        public static INotifyPropertyChanged OnOffNotifier
        {
            get { return onOffNotifier; }
            set
            {
                if (onOffNotifier != null) onOffNotifier.PropertyChanged -= OnOffNotifier_PropertyChanged;
                onOffNotifier = value;
                if (onOffNotifier != null) onOffNotifier.PropertyChanged += OnOffNotifier_PropertyChanged;
            }
        }

        public static INotifyPropertyChanged RhythmSettingsChangedNotifier { get; set; }

        public static INotifyPropertyChanged BPMChangeNotifier { get; set; }

        public static void Initialize()
        {
            Engine = new XAudio2();
            MasterAccessor = new MasteringVoice(Engine);
        }

        public static DrumPatchHost CreateAHost()
        {
            return new DrumPatchHost(Engine);
        }

        public static void DisposeAHost(PatchHost host)
        {
            host.Dispose();
        }

        private static void OnOffNotifier_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsRunning)
            {
                Engine.StartEngine();
                Scheduler.Start();
                IsRunning = true;
            }
            else
            {
                Scheduler.Stop();
                Engine.StopEngine();
                IsRunning = false;
            }
        }
    }
}

using System.Windows;
using ScheduledXAudio2;
using SynergyControls;
using XAudio2Controls;

namespace DrumMachine
{
    /// <summary>
    /// Starts the engine and hands it its notifiers before the sequencer and the patch control,
    /// whose constructors use them, are made.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            XA2IOFront.Initialize();
            XA2IOFront.OnOffNotifier = StartStopControl.Instance;
            XA2IOFront.RhythmSettingsChangedNotifier = RhythmSettingsControl.Instance;
            XA2IOFront.BPMChangeNotifier = Tempo;

            StartStop.Content = StartStopControl.Instance;
            RhythmSettings.Content = RhythmSettingsControl.Instance;
            Sequencer.Content = XA2Sequencer.Instance;
            Patches.Content = DrumPatchControl.Instance;
            StatusBar.Content = new XAudio2StatusBar(XA2IOFront.Engine);
        }
    }
}

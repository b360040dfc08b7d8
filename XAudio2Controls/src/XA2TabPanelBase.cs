#region Using Directives

using System;
using SynergyLib.Friendly;
using SynergyLib.DSP;
using SynergyLib.Bass;
using SynergyControls;
using ScheduledXAudio2;
using SharpDX.XAudio2;
using SharpDX.Multimedia;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Microsoft.Win32;


#endregion

namespace XAudio2Controls
{
    /// <summary>
    /// Interface between a <c>CustomControlBase</c>-derived control and the 
    /// <c>ScheduledXAudio2</c> sequencer and audio engine. Adds a 
    /// <see cref="PatchHost"/> <c>SoundEngine</c> that loads the audio chosen by the
    /// derived object as the source to be scheduled. Also adds the xaudio2 
    /// related <see cref="SharpDX.XAudio2.SubmixVoice"/> <c>PrimarySubmixer</c>
    /// and the chain of effects applied to it.
    /// </summary>
    public abstract class XA2TabPanelBase : CustomControlBase, INotifyPropertyChanged
    {

        #region Fields

        /// <summary>
        /// The engine that loads and plays the audio of this patch.
        /// </summary>
        internal PatchHost SoundEngine;

        /// <summary>
        /// The <see cref="TabItem"/>s configured for this patch UI.
        /// </summary>
        internal Collection<TabItem> Tabs;

        /// <summary>
        /// The thread that created this patch panel.
        /// </summary>
        protected Thread PatchThread;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="XA2TabPanelBase"/> class.
        /// </summary>
        protected XA2TabPanelBase()
            : base()
        {
            // Records the thread that constructed the panel, which for a WPF control is the thread
            // that owns it.
            if (PatchThread == null)
            {
                PatchThread = Thread.CurrentThread;
            }
            // The notifier is static, so while this handler is attached it keeps the panel
            // reachable for the life of the notifier.
            ScheduledXAudio2.XA2IOFront.RhythmSettingsChangedNotifier.PropertyChanged +=
                new PropertyChangedEventHandler(RhythmSettingsChangedNotifier_PropertyChanged);

            // A raised WasSelected event always reaches this panel's own handler first, which
            // marks it as the selected patch.
            WasSelected += new RoutedEventHandler(PatchTabPanel_WasSelected);
            // Setup is deferred to Initialized so that it runs after XAML properties have been
            // applied.
            Initialized += new EventHandler(XA2TabPanelBase_Initialized);

        }

        #region Cleanup

        /// <summary>
        /// Disposes the effect of every <see cref="SharpDX.XAudio2.EffectDescriptor"/> present
        /// in <see cref="FxChain"/>, without removing them from the chain.
        /// </summary>
        internal void ClearFxChain()
        {
            // A null FxChain is a no-op. Null descriptors are skipped, and the descriptors stay in
            // the chain after their effects are disposed, so callers that need an empty chain must
            // clear it afterwards.
            if (FxChain != null)
            {
                foreach (var ed in FxChain)
                {
                    // The cast assumes every effect in the chain implements IDisposable.
                    if (ed != null) ((IDisposable)ed.Effect).Dispose();
                }
            }
        }

        /// <summary>
        /// Performs dispose-time tasks specific to the object it is called for.
        /// Will be overridden by any derived objects.
        /// </summary>
        public virtual void Dispose()
        { }

        #endregion

        #endregion

        #region Event Handling

        /// <summary>
        /// Represents the WasSelected Event for the Event Handlers of a derived
        /// <see cref="XA2TabPanelBase"/> UI. Raises an event when the object's UI
        /// is selected.
        /// </summary>
        public event RoutedEventHandler WasSelected;

        /// <summary>
        /// Raises the <see cref="WasSelected"/> event for the <see cref="XA2TabPanelBase"/> UI.
        /// </summary>
        /// <param name="e">The event argument.</param>
        internal void WasSelected_OnRaiseEvent(RoutedEventArgs e)
        {
            if (WasSelected != null)
            {
                WasSelected(this, e);
            }
        }

        /// <summary>
        /// Represents the SelectedTabChanged event used by the Event Handler of a 
        /// <see cref="XA2TabPanelBase">derived UI object</see> to raise a Tab level state event 
        /// whenever a new <see cref="TabItem"/> is selected.
        /// </summary>
        public event RoutedEventHandler SelectedTabChanged;

        /// <summary>
        /// Raises the <see cref="SelectedTabChanged"/> event for the <see cref="XA2TabPanelBase"/> UI.
        /// </summary>
        /// <param name="tab">The Tab selected.</param>
        /// <param name="e">The event argument.</param>
        internal void SelectedTabChanged_OnRaiseEvent(XA2PatchBase.CurrentlySelectedTab tab, RoutedEventArgs e)
        {
            if (SelectedTabChanged != null)
            {
                // The current tab is recorded only while SelectedTabChanged has at least one
                // handler attached.
                DrumPatchControl.CurrentTab = tab;
                SelectedTabChanged(this, e);
            }
        }

        /// <summary>
        /// Tracking mechanism for the UI to ensure only one patch is considered "selected" at a time.
        /// </summary>
        public bool IsCurrentlySelected
        {
            get
            {
                return iscurrentlyselected;
            }

            protected set
            {
                // Can run while unparented, so ignore if ParentRef is null
                if (ParentRef == null) return;
                // XA2PatchBase pages call each others' event handlers because they are shared state:
                // Whichever page was the last selected should be false
                // Patches collection should never be null at run-time
                if (ParentRef.Patches != null)
                {
                    // Every item in Patches is cast to XA2TabPanelBase, so an item of any other
                    // type throws InvalidCastException.
                    foreach (XA2TabPanelBase n in ParentRef.Patches)
                    {
                        if (n != this)
                        {
                            // Other panels' backing fields are written directly, which avoids
                            // re-entering this setter and raises no notification for them.
                            n.iscurrentlyselected = false;
                        }
                    }
                }

                // Setting false also clears every other panel first, leaving no panel selected.
                iscurrentlyselected = value;
            }

        }


        /// <summary>
        ///  Property name for SelectedPatch Event handling
        /// </summary>
        protected bool iscurrentlyselected = false;


        #region OnInitialization of the control


        /// <summary>
        /// Handles the <see cref="FrameworkElement.Initialized">Initialized</see> event by
        /// selecting the file system as patch source and creating the graphing effect.
        /// </summary>
        private void XA2TabPanelBase_Initialized(object sender, EventArgs e)
        {
            // The change callback runs only when the new value differs from the current one, which
            // starts at the enum's default. If they are equal, the ComboBox is not filled here.
            patchsource = PatchSource.FromFilePath;
            
            GraphCheck();
        }
        #endregion

        #endregion

        /// <summary>
        /// Updates the <see cref="FilePath"/> to record the audio file
        /// loaded into our current <see cref="SoundEngine"/>.
        /// </summary>
        /// <param name="instance"></param>
        private void PatchFromStreamComboBoxChanged(ComboBox instance)
        {
            // SelectedItem is null when the items are cleared or replaced, for example while the
            // patch source switches.
            if (instance.SelectedItem != null)
            {
                FilePath = instance.SelectedItem.ToString();
                // The item text is both the recorded FilePath and the resource name looked up.
                UnmanagedMemoryStream stream = ResourceManager.GetStream(instance.SelectedItem.ToString(), null);
                SoundEngine.Load(stream);
                // UpdatePatchInfo reads the loader's last-loaded info, so it has to run after
                // Load. Moving it earlier would show the previous patch's format.
                UpdatePatchInfo();
            }
            
        }

        /// <summary>
        /// Loads the wav file selected in the given <see cref="ComboBox"/> from the current
        /// directory into the <see cref="SoundEngine"/>.
        /// </summary>
        /// <param name="instance">The combobox listing the wav files of the current directory.</param>
        private void PatchFromFileComboBoxChanged(ComboBox instance)
        {
            try
            {
                if (instance.SelectedItem == null) return;
                // The comparison ignores case, so "kick.wav", "kick.Wav" and "kick.WAV" all load.
                if (instance.SelectedItem.ToString().EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
                {
                    // SelectedIndex is applied to a freshly fetched file list. This relies on that
                    // list matching the items the ComboBox was filled with, in the same count and
                    // order.
                    FilePath = FileGetter.GetFilesList()[((instance.SelectedIndex))].FullName;
                    SoundEngine.Load(FilePath);
                    // Must follow Load for the same reason as the stream path: the info shown is
                    // whatever was loaded last.
                    UpdatePatchInfo();

                }
            }
            catch (NullReferenceException)
            {
                MessageBox.Show("PatchFromFileComboBoxChanged() threw a NullReferenceException!");
            }

        }

        #region DependencyProperty Implementations

        /// <summary>Identifies the <see cref="FileDirectory"/> dependency property.</summary>
        private static readonly DependencyProperty FileDirectoryProperty =
            DependencyProperty.Register("FileDirectory", typeof(string), typeof(XA2TabPanelBase),
            new PropertyMetadata(new PropertyChangedCallback(FileDirectoryChanged)));

        /// <summary>
        /// Called when the <see cref="FileDirectory"/> of an instance changes.
        /// </summary>
        protected static void FileDirectoryChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;

            if (instance != null)
            {
                instance.FileDirectoryChanged(instance.FileDirectory);
            }
        }

        /// <summary>
        /// Updates the UI by repopulating the <see cref="ComboBoxPatches"/> and showing
        /// the new directory in the <see cref="NewDirectoryTextBox"/>.
        /// </summary>
        /// <param name="newvalue"></param>
        protected virtual void FileDirectoryChanged(string newvalue)
        {
            // The list is re-read from FileGetter according to the current source, not from
            // newvalue. The new directory only appears in the text box.
            CoerceComboBoxPatchesItemsSource();
            NewDirectoryTextBox.Text = newvalue;
        }

        /// <summary>
        /// Gets the directory from which the wav files offered in the
        /// <see cref="ComboBoxPatches"/> are listed.
        /// </summary>
        public string FileDirectory
        {
            get
            {
                return (string)GetValue(FileDirectoryProperty);
            }

            protected set
            {
                SetValue(FileDirectoryProperty, value);
            }
        }
        
        /// <summary>
        /// Identifies the <see cref="PatchSource"/> dependency property.
        /// </summary>
        private static readonly DependencyProperty PatchSourceProperty =
            DependencyProperty.Register("PatchSource", typeof(PatchSource), typeof(XA2TabPanelBase),
            new PropertyMetadata(new PropertyChangedCallback(PatchSourceChanged)));

        /// <summary>
        /// Called when the source of audio that will be loaded by the 
        /// <see cref="ComboBoxPatches"/> changes.
        /// </summary>
        protected static void PatchSourceChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;
            if (instance != null)
            {
                instance.PatchSourceChanged(((PatchSource)args.NewValue), ((PatchSource)args.OldValue));
            }

        }

        /// <summary>
        /// Updates the UI by repopulating the <see cref="ComboBoxPatches"/> after
        /// changing between the <see cref="PatchSource"/> enum sources.
        /// </summary>
        /// <param name="newvalue">The new <see cref="PatchSource"/> to use.</param>
        /// <param name="oldvalue">The old <see cref="PatchSource"/> from which to change.</param>
        protected virtual void PatchSourceChanged(PatchSource newvalue, PatchSource oldvalue)
        {
            // Clearing ItemsSource first drops the current selection before the new list arrives.
            // An unknown source leaves the ComboBox empty.
            ComboBoxPatches.ItemsSource = null;
            switch (newvalue)
            {
                case PatchSource.FromFilePath:
                    ComboBoxPatches.ItemsSource = SynergyLib.Friendly.FileGetter.GetFilesList();
                    break;
                case PatchSource.FromStream:
                    ComboBoxPatches.ItemsSource = GetIncludedWavs();
                    break;
                default:
                    break;
            }
            (ResourceRoot.FindName("PART_PatchSourceLabel") as Label).Content = newvalue.ToString();
        }

        /// <summary>
        /// Same idea as previous, allows to rest of the class to refresh the <see cref="ComboBoxPatches"/>
        /// </summary>
        protected virtual void CoerceComboBoxPatchesItemsSource()
        {
            // Unlike PatchSourceChanged, this method reassigns ItemsSource without clearing it
            // first, and it leaves the list unchanged for an unknown source.
            switch (patchsource)
            {
                case PatchSource.FromFilePath:
                    ComboBoxPatches.ItemsSource = SynergyLib.Friendly.FileGetter.GetFilesList();
                    break;
                case PatchSource.FromStream:
                    ComboBoxPatches.ItemsSource = GetIncludedWavs();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Type safe accessor for the <see cref="PatchSource"/> that describes where the
        /// audio listed in the <see cref="ComboBoxPatches"/> is found.
        /// </summary>
        protected PatchSource patchsource
        {
            get
            {
                return (PatchSource)GetValue(PatchSourceProperty);
            }

            set
            {
                SetValue(PatchSourceProperty, value);
            }
        }


        /// <summary>
        /// Identifies the PatchChannels DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PatchChannelsProperty =
            DependencyProperty.Register(
            "PatchChannels",
            typeof(int),
            typeof(XA2TabPanelBase),
            new PropertyMetadata(new PropertyChangedCallback(PatchChannelsChanged)));

        /// <summary>
        /// Updates the label showing the patch's channel count.
        /// </summary>
        private static void PatchChannelsChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            // Requires a Label named PART_ChannelsLabel. The callback runs only when the value
            // actually changes, so loading a second patch with the same channel count leaves the
            // label untouched, which matches its text anyway.
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;
            if (instance != null)
            {
                (instance.ResourceRoot.FindName("PART_ChannelsLabel") as Label).Content = 
                    instance.PatchChannels.ToString() + " Channels";
            }
        }

        /// <summary>
        /// Gets or sets the audio sample Channels Count of the file that the
        /// <see cref="TabPatchPanel"/> UI has loaded.
        /// </summary>
        public int PatchChannels
        {
            get { return (int)GetValue(PatchChannelsProperty); }
            set { SetValue(PatchChannelsProperty, value); }
        }

        /// <summary>
        /// Identifies the PatchSampleRate DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PatchSampleRateProperty =
            DependencyProperty.Register(
            "PatchSampleRate",
            typeof(int),
            typeof(XA2TabPanelBase),
            new PropertyMetadata(new PropertyChangedCallback(PatchSampleRateChanged)));

        /// <summary>
        /// Updates the label showing the patch's sample rate.
        /// </summary>
        private static void PatchSampleRateChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            // For example, a value of 44100 shows as "44100 samples/sec". The label named here
            // must exist in the template, like the other format labels.
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;
            if (instance != null)
            {
                (instance.ResourceRoot.FindName("PART_SampleRateLabel") as Label).Content =
                    instance.PatchSampleRate.ToString() + " samples/sec";
            }
        }

        /// <summary>
        /// Gets or sets the audio sample rate of the file that the
        /// <see cref="TabPatchPanel"/> UI has loaded.
        /// </summary>
        public int PatchSampleRate
        {
            get { return (int)GetValue(PatchSampleRateProperty); }
            set { SetValue(PatchSampleRateProperty, value); }
        }

        /// <summary>
        /// Identifies the PatchAvgBytesPerSec DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PatchAvgBytesPerSecProperty =
            DependencyProperty.Register(
            "PatchAvgBytesPerSec",
            typeof(int),
            typeof(XA2TabPanelBase),
            new PropertyMetadata(new PropertyChangedCallback(PatchAvgBytesPerSecChanged)));

        /// <summary>
        /// Updates the label showing the patch's average bytes per second.
        /// </summary>
        private static void PatchAvgBytesPerSecChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;
            if (instance != null)
            {
                (instance.ResourceRoot.FindName("PART_AvgBytesPersSecLabel") as Label).Content =
                    instance.PatchAvgBytesPerSec.ToString() + " average bytes/sec";
            }
        }

        /// <summary>
        /// Gets or sets the average bytes per second value of the file that the
        /// <see cref="TabPatchPanel"/> UI has loaded.
        /// </summary>
        public int PatchAvgBytesPerSec
        {
            get { return (int)GetValue(PatchAvgBytesPerSecProperty); }
            set { SetValue(PatchAvgBytesPerSecProperty, value); }
        }

        /// <summary>
        /// Identifies the PatchBitsPerSample DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PatchBitsPerSampleProperty =
            DependencyProperty.Register(
            "PatchBitsPerSample",
            typeof(int),
            typeof(XA2TabPanelBase),
            new PropertyMetadata(new PropertyChangedCallback(PatchBitsPerSampleChanged)));

        /// <summary>
        /// Updates the label showing the patch's bits per sample.
        /// </summary>
        private static void PatchBitsPerSampleChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;
            if (instance != null)
            {
                (instance.ResourceRoot.FindName("PART_BitsPerSampleLabel") as Label).Content =
                    instance.PatchBitsPerSample.ToString() + " bits/sample";
            }
        }

        /// <summary>
        /// Gets or sets the number of bits used to encode each sample in the
        /// audio file that the <see cref="TabPatchPanel"/> UI has loaded.
        /// </summary>
        public int PatchBitsPerSample
        {
            get { return (int)GetValue(PatchBitsPerSampleProperty); }
            set { SetValue(PatchBitsPerSampleProperty, value); }
        }

        /// <summary>
        /// Identifies the PatchBlockAlign DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PatchBlockAlignProperty =
            DependencyProperty.Register(
            "PatchBlockAlign",
            typeof(int),
            typeof(XA2TabPanelBase),
            new PropertyMetadata(new PropertyChangedCallback(PatchBlockAlignChanged)));

        /// <summary>
        /// Updates the label showing the patch's block alignment.
        /// </summary>
        private static void PatchBlockAlignChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;
            if (instance != null)
            {
                (instance.ResourceRoot.FindName("PART_BlockAlignLabel") as Label).Content =
                    instance.PatchBlockAlign.ToString() + " [blockalign]";
            }
        }

        /// <summary>
        /// Gets or sets the patch's wav block alignment encoding value that the
        /// <see cref="TabPatchPanel"/> UI has loaded.
        /// </summary>
        public int PatchBlockAlign
        {
            get { return (int)GetValue(PatchBlockAlignProperty); }
            set { SetValue(PatchBlockAlignProperty, value); }
        }

        /// <summary>
        /// Identifies the PatchWaveFormatEncoding DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PatchWaveFormatEncodingProperty =
            DependencyProperty.Register(
            "PatchWaveFormatEncoding",
            typeof(WaveFormatEncoding),
            typeof(XA2TabPanelBase),
            new PropertyMetadata(new PropertyChangedCallback(PatchWaveFormatEncodingChanged)));

        /// <summary>
        /// Updates the patch's wav format encoding.
        /// </summary>
        private static void PatchWaveFormatEncodingChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;
            if (instance != null)
            {
                (instance.ResourceRoot.FindName("PART_WaveFormatEncodingLabel") as Label).Content =
                    instance.PatchWaveFormatEncoding.ToString() + " encoding";
            }
        }

        /// <summary>
        /// Gets or sets the type of encoding of the audio file that the
        /// <see cref="TabPatchPanel"/> UI has loaded.
        /// </summary>
        public WaveFormatEncoding PatchWaveFormatEncoding
        {
            get { return (WaveFormatEncoding)GetValue(PatchWaveFormatEncodingProperty); }
            set { SetValue(PatchWaveFormatEncodingProperty, value); }
        }

        /// <summary>
        /// Identifies the 'PatchExtraSize' DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PatchExtraSizeProperty =
            DependencyProperty.Register(
            "PatchExtraSize",
            typeof(int),
            typeof(XA2TabPanelBase),
            new PropertyMetadata(new PropertyChangedCallback(PatchExtraSizeChanged)));

        /// <summary>
        /// Updates the patch's extra data size.
        /// </summary>
        private static void PatchExtraSizeChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;
            if (instance != null)
            {
                (instance.ResourceRoot.FindName("PART_ExtraSizeLabel") as Label).Content =
                    instance.PatchExtraSize.ToString() + " extra bytes";
            }
        }

        /// <summary>
        /// Gets or sets the number of extra bytes in the format of the wav file
        /// that the <see cref="TabPatchPanel"/> UI has loaded.
        /// </summary>
        public int PatchExtraSize
        {
            get { return (int)GetValue(PatchExtraSizeProperty); }
            set { SetValue(PatchExtraSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the 'PatchSize' DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PatchSizeProperty =
            DependencyProperty.Register(
            "PatchSize",
            typeof(long),
            typeof(XA2TabPanelBase),
            new PropertyMetadata(new PropertyChangedCallback(PatchSizeChanged)));

        /// <summary>
        /// Updates the loaded patch size.
        /// </summary>
        private static void PatchSizeChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            // PatchSize is a long, so sizes above int.MaxValue display correctly, for example
            // "1048576 bytes".
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;
            if (instance != null)
            {
                (instance.ResourceRoot.FindName("PART_SizeLabel") as Label).Content =
                    instance.PatchSize.ToString() + " bytes";
            }
        }

        /// <summary>
        /// Gets or sets the size of the audio file that the
        /// <see cref="TabPatchPanel"/> UI has loaded.
        /// </summary>
        public long PatchSize
        {
            get { return (long)GetValue(PatchSizeProperty); }
            set { SetValue(PatchSizeProperty, value); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns a friendly name for the loaded patch file, for inclusion in the
        /// <see cref="TabPatchPanel"/> UI.
        /// </summary>
        /// <returns>The friendly name of the loaded file.</returns>
        public override string ToString()
        {
            // Before any patch loads, this uses the placeholder text held in filePath.
            return SynergyLib.Friendly.FriendlyFileNameGenerator.GetFriendlyName(FilePath);
        }

        /// <summary>
        /// Backing data for the path of the loaded patch.
        /// </summary>
        protected string filePath = "Load file in Patch tab";

        /// <summary>
        /// Stores the file path of the loaded patch.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set
            {
                // The change is announced on every set, even when the value is the same.
                filePath = value;
                NotifyPropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// Obtains a safe reference to the <see cref="XA2PatchBase"/> object that
        /// owns this panel.
        /// </summary>
        protected XA2PatchBase ParentRef
        {
            get
            {
                // The parent is searched for on every access, and the result is null while the
                // panel is not in a tree.
                return UIHelper.FindParent<XA2PatchBase>(this.ResourceRoot);
            }
        }

        /// <summary>
        /// Obtains the thread of the <see cref="XA2PatchBase"/> object that
        /// owns this panel.
        /// </summary>
        protected Thread ParentRefThread
        {
            get
            {
                // Valid only while parented: with no parent, this access throws
                // NullReferenceException.
                return this.ParentRef.PatchControlThread;
            }
        }



        /// <summary>
        /// List of <see cref="RhythmButtonBar"/> objects used by the <see cref="XA2Sequencer"/>
        /// when notified that a rhythm settings change on <see cref="RhythmSettingsControl"/> 
        /// has occurred for the current <see cref="StartStopControl"/>.
        /// </summary>
        public ObservableCollection<RhythmButtonBar> Bars
        {
            get { return bars; }
            protected set { bars = value; }
        }

        /// <summary>
        /// Represents the terminal tab patch panels in the DrumMachine program.
        /// </summary>
        public bool IsTerminal
        {
            get { return isterminal; }
            protected set { isterminal = value; }
        }

        #endregion

        #region Helper Methods

        #region Output Routing api
        /// <summary>
        /// The <see cref="SharpDX.XAudio2.SubmixVoice"/> used to route audio through this program.
        /// </summary>
        protected SubmixVoice PrimarySubmixer;

        #endregion

        #region Effects Panel Routing Services


        /// <summary>
        /// Backing for the chain of <see cref="SharpDX.XAudio2.EffectDescriptor"/> objects applied to the
        /// <see cref="PrimarySubmixer"/>.
        /// </summary>
        protected Collection<EffectDescriptor> FxChain { get => fxChain; set => fxChain = value; }

        #endregion

        #region Graphing API

        /// <summary>
        /// The effect that feeds the spectrum analyzer.
        /// </summary>
        protected GraphingEffect Grapher;

        /// <summary>
        /// The descriptor wrapping <see cref="Grapher"/>.
        /// </summary>
        protected EffectDescriptor GrapherED;

        /// <summary>
        /// Creates <see cref="Grapher"/> and <see cref="GrapherED"/> when they are missing.
        /// </summary>
        private void GraphCheck()
        {
            // Safe to call repeatedly: the grapher and its descriptor are created once, and later
            // calls reuse the same instance.
            if (Grapher == null)
            {
                Grapher = new GraphingEffect();
            }
            if (GrapherED == null)
            {
                GrapherED = new EffectDescriptor(Grapher);
            }
        }
        #endregion

        #region Scheduling Services

        /// <summary>
        /// Updates our copy of the Patch File information that it represents, to be able to 
        /// refresh the appearance to a view of the accurate values when changes to the program state occur.
        /// </summary>
        private void UpdatePatchInfo()
        {
            PatchSampleRate = DrumPatchLoader.LastLoadedPatchInfo.PatchSampleRate;
            PatchAvgBytesPerSec = DrumPatchLoader.LastLoadedPatchInfo.PatchAvgBytesPerSec;
            PatchBitsPerSample = DrumPatchLoader.LastLoadedPatchInfo.PatchBitsPerSample;
            // Each value comes from the same static last-loaded info. Calling this for one panel
            // after another panel has loaded would show the other panel's patch.
            PatchBlockAlign = DrumPatchLoader.LastLoadedPatchInfo.PatchBlockAlign;
            PatchChannels = DrumPatchLoader.LastLoadedPatchInfo.PatchChannels;
            PatchWaveFormatEncoding = DrumPatchLoader.LastLoadedPatchInfo.PatchWaveFormatEncoding;
            PatchExtraSize = DrumPatchLoader.LastLoadedPatchInfo.PatchExtraBytes;
            PatchSize = DrumPatchLoader.LastLoadedPatchInfo.PatchSize;
        }



        #endregion

        #region Configure UI Interface

        /// <summary>
        /// Configures the <c>Patch</c> tab, where a wav file is chosen either from a
        /// directory or from the samples included with this build.
        /// </summary>
        protected virtual void ConfigureTabPatch()
        {
            TabPatch.Tag = XA2PatchBase.CurrentlySelectedTab.Patch;
            Tabs.Add(TabPatch);
            TabPatch.GotFocus += Tab_GotFocus;

            // These handlers are added on each call, so a second call would load each selection
            // twice.
            ComboBoxPatches.SelectionChanged += ComboBoxPatches_SelectionChanged;
            RadioBtnFromFile.Click += AnyRadioBtn_Click;
            RadioBtnSamples.Click += AnyRadioBtn_Click;
            BtnDirectoryBrowse.Click += BtnDirectoryBrowse_Click;
        }

        /// <summary>
        /// Configures the <c>Shape</c> tab, which shows the spectrum of the
        /// patch's output while it is visible.
        /// </summary>
        protected virtual void ConfigureTabShape()
        {
            TabShape.Tag = XA2PatchBase.CurrentlySelectedTab.Shape;
            Tabs.Add(TabShape);
            TabShape.GotFocus += Tab_GotFocus;
            TabShapePanel.IsVisibleChanged += TabShapePanel_IsVisibleChanged;
        }


        /// <summary>
        /// Builds the TabPatternPanel derived classes can override.
        /// </summary>
        protected virtual void ConfigureTabPattern()
        {
            TabPattern.Tag = XA2PatchBase.CurrentlySelectedTab.Pattern;
            Tabs.Add(TabPattern);
            TabPattern.GotFocus += Tab_GotFocus;
            TabPatternPanel.IsVisibleChanged += TabPatternPanel_IsVisibleChanged;
        }

        /// <summary>
        /// Configures a display for the UI panel referred to as <c>Submixer</c>.
        /// </summary>
        protected virtual void ConfigureTabSubmixer()
        {
            TabSubmixer.Tag = XA2PatchBase.CurrentlySelectedTab.Submixer;
            Tabs.Add(TabSubmixer);
            TabSubmixer.GotFocus += Tab_GotFocus;
        }



        /// <summary>
        /// Configures a display for the UI panel referred to as <c>Effects</c>
        /// through a panel that allows selecting one of the <see cref="EffectTypes"/>
        /// and adding it to the <see cref="FxChain"/>.
        /// </summary>
        protected virtual void ConfigureTabEffects()
        {
            TabEffects.Tag = XA2PatchBase.CurrentlySelectedTab.Effects;
            Tabs.Add(TabEffects);
            TabEffects.GotFocus += Tab_GotFocus;
            ButtonAddFx.Click += ButtonAddFx_Click;
            // The enum names listed here must match the string cases in ButtonAddFx_Click, or
            // choosing one of them adds nothing.
            ComboBoxSelectFx.ItemsSource = Enum.GetValues(typeof(EffectTypes));
        }

        #endregion


        #endregion

        #region UI subcontrol Business Logic

        #region Drum Kit Bank including Wav Samples

        /// <summary>
        /// Gets the names of the wav samples included with the library.
        /// </summary>
        /// <returns>The names of the included samples.</returns>
        public static string[] GetIncludedWavs()
        {
            // These names serve both as the ComboBox items and as the resource names passed to
            // GetStream, so an entry must match its resource name exactly.
            string[] resourceStrings = {
                    "_808Ride",
                    "BassDrumRockKick",
                    "BigDrumKick",
                    "CleanSnareHit",
                    "GatedHit",
                    "HeavySnareHit",
                    "FullOfRobots",
                    "CowBell",
                    "RockHiHat",
                    "_808HighTom2",
                    "_909MidTom",
                    "_909LowTom",
                    "zildjianCymbal",
                    "RolandDrumsKick",
                    "DiscoHit",
                    "DirtyHit",
                    "RnB_Stab",
                    "BrassHit"
                };

            return resourceStrings;
        }

        /// <summary>
        /// Obsolete. Does nothing.
        /// </summary>
        /// <param name="dependency"></param>
        /// <param name="newWavSelection"></param>
        protected static void ChangeIncludedFile(DependencyObject dependency, string newWavSelection)
        {
            XA2TabPanelBase instance = dependency as XA2TabPanelBase;
            if (instance != null)
            {
            }
        }


        /// <summary>
        /// Generates a link to the embedded resources stored in the 
        /// synergy assembly for the file defined by <paramref name="wavfile"/> as an uri <c>string</c>.
        /// </summary>
        /// <param name="wavfile">Defines the type of wav audio file of type <c>string</c>.</param>
        /// <returns>A restricted absolute URI to the embedded resoure file in the synergy assembly.</returns>
        protected string GetWavFromResources(string wavfile)
        {
            // A null name yields the text "wav file not found" rather than null.
            if (wavfile != null)
            {
                Assembly synergyAssembly = Assembly.LoadFrom("SynergyLib.dll");
                // For example, "_808Ride" becomes "SynergyLib;component/Resources/_808Ride.wav".
                return String.Format("SynergyLib;component/Resources/{0}.wav", wavfile);
            }
            else return "wav file not found";
        }

        #endregion

        #region UIElement Event Handlers
        /// <summary>
        /// Subcontrol Event handler that marks this panel as the currently selected patch
        /// when its <see cref="WasSelected"/> event is raised.
        /// </summary>
        /// <param name="sender">Represents the source object location of the event.</param>
        /// <param name="e">Object encasulates all information about this event.</param>
        protected void PatchTabPanel_WasSelected(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed lookup of the parent or its patches is reported to the console instead
                // of being rethrown.
                IsCurrentlySelected = true;
            }
            catch (ArgumentNullException)
            {
                Console.WriteLine("DrumPatchTabPanel_WasSelected threw an ArgumentNullException!");
            }
            catch (NullReferenceException)
            {
                Console.WriteLine("DrumPatchTabPanel_WasSelected threw an NullReferenceException!");
            }
        }



        /// <summary>
        /// Subcontrol Event handler for the browse button. Lets the user pick the
        /// directory whose wav files are listed in the <see cref="ComboBoxPatches"/>.
        /// </summary>
        /// <param name="sender">Represents the source object location of the event.</param>
        /// <param name="e">Object encasulates all information about this event.</param>
        private void BtnDirectoryBrowse_Click(object sender, RoutedEventArgs e)
        {
            // If the returned directory equals the current value, no change callback runs and the
            // list is not refreshed.
            FileDirectory = FileGetter.ChangeDirectory();
        }

        /// <summary>
        /// Loads the patch selected in the <see cref="ComboBoxPatches"/> from the
        /// current <see cref="PatchSource"/>.
        /// </summary>
        /// <param name="sender">Represents the source object location of the event.</param>
        /// <param name="e">Object encasulates all information about this event.</param>
        protected void ComboBoxPatches_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox instance = sender as ComboBox;

            // When patchsource changes, PatchSourceChanged first sets ItemsSource to null, which
            // raises this handler with no selection. GetValue already returns the new source
            // inside that callback, so the dispatch goes to the new source's method, which ignores
            // a null selection.
            switch (patchsource)
            {
                case PatchSource.FromStream:
                    PatchFromStreamComboBoxChanged(instance);
                    break;
                case PatchSource.FromFilePath:
                    PatchFromFileComboBoxChanged(instance);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Switches the source of audiofiles to place in the <see cref="ComboBoxPatches"/> back and forth
        /// between the filesystem (FromFilePath) directory and the embedded resources promoted by the library (FromStream).
        /// </summary>
        /// <param name="sender">Represents the source object location of the event.</param>
        /// <param name="e">Object encasulates all information about this event.</param>
        protected virtual void AnyRadioBtn_Click(object sender, RoutedEventArgs e)
        {
            RadioButton instance = sender as RadioButton;

            // The two checks are independent, so a sender that is neither button changes nothing.
            if (instance == RadioBtnSamples)
            {
                // The directory box does not apply to bundled samples, so it is disabled while
                // they are the source.
                NewDirectoryTextBox.IsEnabled = false;
                patchsource = PatchSource.FromStream;
            }
            if (instance == RadioBtnFromFile)
            {
                NewDirectoryTextBox.IsEnabled = true;
                patchsource = PatchSource.FromFilePath;
            }

        }

        /// <summary>
        /// Handles the 'IsVisibleChanged' event of the <c>TabShapePanel</c>. When shown, routes the
        /// <see cref="PrimarySubmixer"/> through the <see cref="GraphingEffect"/> and places the
        /// spectrum analyzer in the panel; when hidden, removes it again.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void TabShapePanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The spectrum analyzer is one shared element, and a WPF element can have only one
            // parent, so it has to leave this panel when the panel hides before another panel can
            // add it. Clear removes every child of the panel, not just the analyzer.
            if (!(bool)e.NewValue && TabShapePanel.Children.Contains(DrumPatchControl.DynamicSpectrumAnalyzer))
            {
                TabShapePanel.Children.Clear();
            }

            if ((bool)e.NewValue)
            {
                // The grapher is created on Initialized, and this call covers the case where the
                // tab becomes visible first.
                GraphCheck();
                // Before a submix voice exists, the analyzer is still shown and registered, but no
                // audio is routed through the grapher.
                if (PrimarySubmixer != null)
                {
                    // SetEffectChain replaces the voice's whole effect chain with the descriptors
                    // passed, here the added effects followed by the grapher.
                    PrimarySubmixer.SetEffectChain(FxChain.Concat(new[] { GrapherED }).ToArray());
                }
                DrumPatchControl.DynamicSpectrumAnalyzer.RegisterSoundPlayer(Grapher);
                // Adding the analyzer while another panel still holds it throws
                // InvalidOperationException, which the clear on hide prevents.
                TabShapePanel.Children.Add(DrumPatchControl.DynamicSpectrumAnalyzer);
            }
        }

        /// <summary>
        /// Shows the selected tab in a message box.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void TabItemParent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem instance = sender as TabItem;
            MessageBox.Show(instance.ToString());
        }

        #region RhythmButtonControl Event Handlers

        /// <summary>
        /// Event Source for when any <see cref="RhythmSettingsControl"/> object sends 
        /// <see cref="INotifyPropertyChanged"/> messages. Available as a static property in <see cref="ScheduledXAudio2.XA2IOFront"/>
        /// for any and all <see cref="StartStopControl"/> objects and the <see cref="XA2Sequencer"/> sending messages between one another
        /// to notify of changes in <see cref="Bars"/>.
        /// </summary>
        /// <param name="sender">Represents the source object location of the event.</param>
        /// <param name="e">Object encasulates all information about this event.</param>
        protected void RhythmSettingsChangedNotifier_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Bars is null until GetTemplateChildren runs, so rhythm changes arriving before then
            // are ignored.
            if (Bars != null)
            {
                // Both notifiers are cast with 'as', so if either is not the expected control type
                // the reads below throw NullReferenceException.
                RhythmSettingsControl locallychanged = ScheduledXAudio2.XA2IOFront.RhythmSettingsChangedNotifier as RhythmSettingsControl;
                StartStopControl stopcontrol = ScheduledXAudio2.XA2IOFront.OnOffNotifier as StartStopControl;
                foreach (RhythmButtonBar n in Bars)
                {
                    // Playback is switched off before any bar's setting changes, so a running
                    // pattern never continues with a changed measure. Bars whose values already
                    // match are left untouched.
                    if (n.BeatsPerMeasure != locallychanged.BeatsPerMeasure)
                    {
                        // The off delegate is invoked with a null sender and null arguments. It
                        // can run twice for one bar when both settings differ.
                        new StartStopControl.OffDelegate(stopcontrol.OffInvoker).DynamicInvoke(null, null);
                        n.BeatsPerMeasure = locallychanged.BeatsPerMeasure;
                    }
                    if (n.EqualsOneBeat != locallychanged.EqualsOneBeat)
                    {
                        new StartStopControl.OffDelegate(stopcontrol.OffInvoker).DynamicInvoke(null, null);
                        n.EqualsOneBeat = locallychanged.EqualsOneBeat;
                    }
                }
            }
        }

        #endregion

        #region PatchTabPanel

        /// <summary>
        /// Backing data for <see cref="Bars"/>.
        /// </summary>
        private ObservableCollection<RhythmButtonBar> bars = null;

        /// <summary>
        /// Method derived classes should override to add new <see cref="RhythmButtonBar"/> objects
        /// to <see cref="Bars"/>
        /// </summary>
        public virtual void AddNewRhythmButtonBar()
        { }


        #endregion

        #endregion

        #endregion

        private Collection<EffectDescriptor> fxChain;

        /// <summary>
        /// Raised when a tab of the patch UI receives focus. Raises the
        /// <see cref="SelectedTabChanged"/> event for the tab stored in its <c>Tag</c>.
        /// </summary>
        /// <param name="sender">Represents the source object that raised the event.</param>
        /// <param name="e">Object encasulates all information about this event.</param>
        protected virtual void Tab_GotFocus(object sender, RoutedEventArgs e)
        {
            TabItem instance = sender as TabItem;
            // Every tab wired to this handler must hold a CurrentlySelectedTab value in its Tag,
            // which each Configure method sets. Any other Tag, or a sender that is not a TabItem,
            // throws.
            SelectedTabChanged_OnRaiseEvent(((XA2PatchBase.CurrentlySelectedTab)instance.Tag), e);
        }

        private List<FrameworkElement> RetrievedTemplateChildren = new List<FrameworkElement>();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            GetTemplateChildren();
        }


        /// <summary>
        /// Creates <see cref="Bars"/> and <see cref="Tabs"/> when missing and configures
        /// every tab of the template.
        /// </summary>
        internal override void GetTemplateChildren()
        {
            // Bars is created and registered with the sequencer only once. Every call still runs
            // all the Configure methods below, which add tabs and event handlers again.
            if (Bars == null)
            {
                Bars = new ObservableCollection<RhythmButtonBar>();
                XA2Sequencer.RegisterBarCollection(this);
            }
            if (Tabs == null)
            {
                Tabs = new Collection<TabItem>();
            }

            // Tabs must exist before these run, because each Configure method adds its tab to it.
            // Overrides that call the base method depend on this order.
            ConfigureTabPatch();
            ConfigureTabShape();
            ConfigureTabPattern();
            ConfigureTabSubmixer();
            ConfigureTabEffects();

            // This hides the base class member with 'new'. Code holding a CustomControlBase
            // reference reads the base property, not this one.
            HasTemplateChildren = true;
        }
        /// <summary>
        /// Indicates whether the template children have been configured.
        /// </summary>
        internal new bool HasTemplateChildren { get; set; } = false;

        private int id_dispenser_integer = 0;
        internal int Bar_ID_Dispenser_Property
        {
            get
            {
                // Each read advances the counter while the pattern panel exists, so reading this
                // property is not idempotent. Starting from 0, the first two reads return 1 and 2.
                // Without the panel, the current value is returned unchanged, so ids can repeat.
                if (this.TabPatternPanel != null) id_dispenser_integer++;
                return id_dispenser_integer;
            }
        }

        private int phrase_id_dispenser_integer = 1;
        internal int Phrase_ID_Dispenser_Property
        {
            get
            {
                return phrase_id_dispenser_integer;
            }
        }

        internal virtual void RefreshTabPatternPanel(bool isVisible)
        { }

        internal virtual void TabPatternPanelRemoveBar()
        { }

        /// <summary>
        /// Refreshes the <c>TabPatternPanel</c> whenever its visibility changes.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        protected virtual void TabPatternPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Skips the refresh while the pattern panel part is not present.
            if (TabPatternPanel != null)
            {
                RefreshTabPatternPanel((bool)e.NewValue);
            }
        }

        #region UI subcontrols for TabControl

        /// <summary>
        /// Identifies the <c>ComboBox ComboBoxPatches</c> subcontrol for all of the <c>TabItems</c> constructed
        /// on the TemplateChildren array after call to <c>OnTemplateApplied()</c>.
        /// </summary>
        protected ComboBox ComboBoxPatches
        {
            // FindName returns null before the template is applied or when the part is missing.
            // Callers of these accessors must allow for that.
            get { return ResourceRoot.FindName("PART_ComboBoxPatches") as ComboBox; }
        }

        /// <summary>
        /// Obtains a safe reference to the <c>TabControl TabItemParent</c> control for parent
        /// <see cref="DrumPatchControl"/> about to be shown.
        /// </summary>
        protected TabControl TabItemParent
        {
            get { return ResourceRoot.FindName("PART_TabItemParent") as TabControl; }
        }

        /// <summary>
        /// Identifies the <c>TabItem TabPatch</c> subcontrol for all of the <c>TabItems</c> constructed
        /// in the TemplateChildren array after call to <c>OnTemplateApplied()</c>.
        /// </summary>
        protected TabItem TabPatch
        {
            get { return ResourceRoot.FindName("PART_TabPatch") as TabItem; }
        }
        /// <summary>
        /// Obtains a safe reference to the <c>TabItem TabShape</c> element for the <c>PatchTab</c> object.
        /// housing the <c>PART_TabShapePanel</c>.
        /// </summary>
        protected TabItem TabShape
        {
            get { return ResourceRoot.FindName("PART_TabShape") as TabItem; }
        }

        /// <summary>
        /// Identifies the <c>TabItem TabPattern</c> subcontrol for all of the <c>TabItems</c> constructed
        /// on the TemplateChildren array after call to <c>OnTemplateApplied()</c>.
        /// </summary>
        internal TabItem TabPattern
        {
            get { return ResourceRoot.FindName("PART_TabPattern") as TabItem; }
        }

        /// <summary>
        /// Identifies the <c>TabItem TabSubmixer</c> subcontrol for all of the <c>TabItems</c> constructed
        /// on the TemplateChildren array after call to <c>OnTemplateApplied()</c>.
        /// </summary>
        internal TabItem TabSubmixer
        {
            get { return ResourceRoot.FindName("PART_TabSubmixer") as TabItem; }
        }

        /// <summary>
        /// Identifies the <c>TabItem TabEffects</c> subcontrol for all of the <c>TabItems</c> constructed
        /// on the TemplateChildren array after call to <c>OnTemplateApplied()</c>.
        /// </summary>
        internal TabItem TabEffects
        {
            get { return ResourceRoot.FindName("PART_TabEffects") as TabItem; }
        }

        /// <summary>
        /// Identifies the <c>StackPanel TabPatchPanel</c> subcontrol for the <c>TabPatch</c> object.
        /// This is the display content that the object shows when selected from the main <c>DrumMachine</c>
        /// UI.
        /// </summary>
        protected StackPanel TabPatchPanel
        {
            get { return ResourceRoot.FindName("PART_TabPatchPanel") as StackPanel; }
        }
        /// <summary>
        /// Identifies the <c>StackPanel PatchInfoPanel</c> subcontrol for the <c>TabPatchPanel</c> object.
        /// Shows information about the patch currently loaded.
        /// </summary>
        protected StackPanel PatchInfoPanel
        {
            get { return ResourceRoot.FindName("PART_PatchInfoPanel") as StackPanel; }
        }

        /// <summary>
        /// Identifies the <c>Grid TabShapePanel</c> subcontrol for the <c>TabShape</c> object.
        /// This is the display content that the object shows when selected from the main <c>DrumMachine</c>
        /// UI.
        /// </summary>
        internal Grid TabShapePanel
        {
            get { return ResourceRoot.FindName("PART_TabShapePanel") as Grid; }
        }        

        /// <summary>
        /// Identifies the <c>StackPanel TabPatternPanel</c> subcontrol for the <c>TabPattern</c> object.
        /// This is the display content that the object shows when selected from the main <c>DrumMachine</c>
        /// UI.
        /// </summary>
        internal StackPanel TabPatternPanel
        {
            get
            {
                try
                {
                    // Returns null rather than throwing while ResourceRoot is not yet available,
                    // which the visibility handler and the id dispenser both rely on.
                    if (ResourceRoot.FindName("PART_TabPatternPanel") as StackPanel == null)
                        return null;
                    return ResourceRoot.FindName("PART_TabPatternPanel") as StackPanel;
                }
                catch (NullReferenceException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Identifies the <c>StackPanel TabSubmixerPanel</c> subcontrol for the <c>TabSubmixer</c> object.
        /// </summary>
        protected StackPanel TabSubmixerPanel
        {
            get { return ResourceRoot.FindName("PART_TabSubmixerPanel") as StackPanel; }
        }


        /// <summary>
        /// Identifies the <c>StackPanel TabEffectsPanel</c> subcontrol for the <c>TabEffects</c> object.
        /// This is the display content that the object shows when selected from the main <c>DrumMachine</c>
        /// UI.
        /// 
        /// </summary>
        protected StackPanel TabEffectsPanel
        {
            get { return ResourceRoot.FindName("PART_TabEffectsPanel") as StackPanel; }
        }

        #endregion

        #region UI Subcontrols

        /// <summary>
        /// Identifies the <c>RadioButton RadioBtnSamples </c> subcontrol for the <c>TabPatchPanel</c>,
        /// displaying the <c>GetIncludedWavs()</c>  results inside the <c>ComboBoxPatches</c> 
        /// when true.
        /// </summary>
        protected RadioButton RadioBtnSamples
        {
            get { return ResourceRoot.FindName("PART_RadioBtnSamples") as RadioButton; }
        }
        /// <summary>
        /// Identifies the <c>RadioButton RadioBtnFromFile </c> subcontrol for the <c>TabPatchPanel</c>,
        /// displaying the  <c>GetFilesList()</c> results inside the <c>ComboBoxPatches</c> 
        /// when true.
        /// </summary>
        protected RadioButton RadioBtnFromFile
        {
            get { return ResourceRoot.FindName("PART_RadioBtnFromFile") as RadioButton; }
        }

        /// <summary>
        /// Identifies the <c>Button BtnDirectoryBrowse</c> subcontrol for <c>TabPatchPanel</c>,
        /// allowing the user to specify the set of Wav files to include in the<c>ComboBoxPatches</c> 
        /// when <c>RadioBtnFromFile</c> is true.
        /// </summary>
        protected Button BtnDirectoryBrowse
        {
            get { return ResourceRoot.FindName("PART_BtnDirectoryBrowse") as Button; }
        }

        /// <summary>
        /// Identifies the <c>TextBox NewDirectoryTextBox</c> subcontrol for the <c>TabPatchPanel</c>,
        /// to edit <see cref="XA2TabPanelBase.FileDirectory"/> without explicit file handling.
        /// </summary>
        protected TextBox NewDirectoryTextBox
        {
            get { return ResourceRoot.FindName("PART_NewDirectory") as TextBox; }
        }

        /// <summary>
        /// Identifies the <c>Button ButtonAddFx</c> subcontrol for the <c>TabEffects</c> object,
        /// to add new <see cref="EffectTypes"/> to the <see cref="FxChain"/> that the 
        /// <see cref="ComboBoxSelectFx"/> offers.
        /// </summary>
        protected Button ButtonAddFx
        {
            get { return ResourceRoot.FindName("PART_ButtonAddFx") as Button; }
        }

        /// <summary>
        /// Identifies the <c>ComboBox ComboBoxSelectFx</c> subcontrol for the <c>TabEffects</c> object,
        /// containing all known <see cref="EffectTypes"/>.
        /// </summary>
        protected ComboBox ComboBoxSelectFx
        {
            get { return ResourceRoot.FindName("PART_ComboBoxSelectFx") as ComboBox; }
        }

        #endregion

        protected void ButtonAddFx_Click(object sender, RoutedEventArgs e)
        {
            if (ComboBoxSelectFx != null && ComboBoxSelectFx.SelectedValue != null)
            {
                Object selection = ComboBoxSelectFx.SelectedValue;

                // While FxChain is null, a click does nothing.
                if (FxChain != null)
                {
                    // The selection is matched by its enum name. Any name without a case returns
                    // without adding a panel.
                    var effect = selection.ToString();
                    EffectsPanel panel;
                    switch (effect)
                    {
                        case "Chorus":
                            // Every effect panel receives the current submixer and FxChain,
                            // whichever values they hold at click time.
                            panel = new ChorusPanel(PrimarySubmixer, FxChain);
                            break;
                        case "Flanger":
                            panel = new FlangerPanel(PrimarySubmixer, FxChain);
                            break;
                        case "Tremolo":
                            panel = new TremoloPanel(PrimarySubmixer, FxChain);
                            break;
                        case "Delay_Vibrato":
                            panel = new DelayVibratoPanel(PrimarySubmixer, FxChain);
                            break;
                        case "Limiter":
                            panel = new LimiterPanel(PrimarySubmixer, FxChain);
                            break;
                        case "Ring_Modulation":
                            panel = new RingModulationPanel(PrimarySubmixer, FxChain);
                            break;
                        case "Schroeder":
                            panel = new SchroederPanel(PrimarySubmixer, FxChain);
                            break;
                        case "Shelving_Peak_Filter":
                            panel = new ShelvingPeakFilterPanel(PrimarySubmixer, FxChain);
                            break;
                        default:
                            return;
                    }
                    if (panel != null) TabEffectsPanel.Children.Add(panel);
                }

            }

        }
        #region INotifyPropertyChanged Members and Evening Methods
        /// <summary>
        /// Event Fires when a property value in this class or one of its children changes.
        ///  allows the user interface to notice the change and update itself accordingly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing data for <see cref="IsTerminal"/>.
        /// </summary>
        private bool isterminal = false;

        /// <summary>
        /// Allows the <c>DrumPatchControl</c> containing this <see cref="XA2TabPanelBase"/> to subscribe (IObserver) 
        /// to changes that occur with the underlying data while parented to the UI
        /// on the <c>TabPatchPanel</c>.
        /// </summary>
        /// <param name="sender">Source of the dependency property changed event handler.</param>
        /// <param name="e">Data identifying the changes that occured.</param>
        protected virtual void ParentRef_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Used as a convenient way to raise the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="info"></param>
        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}

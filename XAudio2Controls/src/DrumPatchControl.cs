/*
 * Provides the single drum-machine patch control. It is built once through Instance, and building
 * it makes a graphing effect the master voice's only effect. On template application it wires the
 * list and buttons inherited from XA2PatchBase. Each new patch is a WavePatchTabPanel added to
 * Patches and subscribed so that a tab switch selects the tab matching the shared CurrentTab in
 * every panel. A shared spectrum analyzer is created lazily on first read.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using SynergyControls;
using SynergyLib;
using System.Windows.Controls;
using SharpDX.XAudio2;
using SharpDX.XAPO;
using System.Windows.Automation.Peers;
using ScheduledXAudio2;

namespace XAudio2Controls
{
    public class DrumPatchControl : XA2PatchBase
    {
        private static DrumPatchControl instance;
        /// <summary>
        /// Created on first read and kept afterwards, so every caller shares one control and its
        /// constructor, which replaces the master effect chain, runs once.
        /// </summary>
        public static DrumPatchControl Instance { get { if (instance == null) instance = new DrumPatchControl(); return instance; } }

        static DrumPatchControl()
        {
            // Uses XA2PatchBase as the default style key, so this control takes the shared patch
            // template rather than one of its own.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DrumPatchControl), new FrameworkPropertyMetadata(typeof(XA2PatchBase)));
        }

        private DrumPatchControl()
        {
            CurrentTab = CurrentlySelectedTab.Patch;
            MasterGrapher = new GraphingEffect();
            EffectDescriptor masterFxGrapher = new EffectDescriptor(MasterGrapher);
            // Replaces the master voice's effect chain with just the grapher, so MasterGrapher is
            // the master's only effect.
            XA2IOFront.MasterAccessor.SetEffectChain(new EffectDescriptor[] { masterFxGrapher });
        }

        GraphingEffect masterGrapher;
        public GraphingEffect MasterGrapher
        {
            get { return masterGrapher; }
            set { masterGrapher = value; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            GetTemplateChildren();
        }

        public override string ToString()
        {
            return "Drum Machine";
        }

        static SpectrumAnalyzer dynamicspectrumanalyzer;
        public static SpectrumAnalyzer DynamicSpectrumAnalyzer
        {
            get { if (dynamicspectrumanalyzer == null) dynamicspectrumanalyzer = GetASpectrumAnalyzer(); return dynamicspectrumanalyzer; }
            // Assignments are ignored; the property keeps returning the lazily created analyzer.
            set { }
        }
        static SpectrumAnalyzer GetASpectrumAnalyzer()
        {
            SpectrumAnalyzer newone = new SpectrumAnalyzer();
            {
                newone.FFTComplexity = FFTDataSize.FFT2048;
                newone.BarCount = 128;
                newone.BarSpacing = .5;
                newone.PeakFallDelay = 10;
                newone.MinHeight = 100;
                newone.Background = Brushes.Black;
            }
            return newone;
        }

        internal static CurrentlySelectedTab CurrentTab { get; set; }

        protected override void ButtonNewPatch_Click(object sender, RoutedEventArgs e)
        {
            // Binds the list to Patches on the first click only; later patches reach the list
            // through the collection's change notifications.
            if (ListBoxPatches.ItemsSource == null) ListBoxPatches.ItemsSource = Patches;
            ListBoxPatches.ItemStringFormat = ToString();
            XA2TabPanelBase newPatch = new WavePatchTabPanel();
            newPatch.PropertyChanged += newDrumPatch_PropertyChanged;
            newPatch.SelectedTabChanged += newDrumPatch_SelectedTabChanged;
            Patches.Add(newPatch);
        }

        public void newDrumPatch_SelectedTabChanged(object sender, RoutedEventArgs e)
        {
            if (Patches != null)
            {
                // The foreach casts every entry, so Patches may hold only XA2TabPanelBase items
                // here.
                foreach (XA2TabPanelBase panel in Patches)
                {
                    if (panel.Tabs != null)
                    {
                        foreach (TabItem tab in panel.Tabs)
                        {
                            // Unboxing requires every tab's Tag to hold a CurrentlySelectedTab;
                            // any other value, including null, throws.
                            if ((CurrentlySelectedTab)tab.Tag == CurrentTab)
                            {
                                tab.IsSelected = true;
                            }
                            else
                            {
                                tab.IsSelected = false;
                            }
                        }
                    }
                }
            }
        }

        private void newDrumPatch_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "FilePath":

                    // Clearing to null first makes the next assignment a real change even when the
                    // format is unchanged, so the list re-formats its items after a file path
                    // changes.
                    ListBoxPatches.ItemStringFormat = null;
                    ListBoxPatches.ItemStringFormat = FrameworkElement.NameProperty.ToString();
                    break;

            }
        }

    }
}

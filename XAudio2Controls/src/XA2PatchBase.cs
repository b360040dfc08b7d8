/*
 * Serves as the template-driven base for patch list controls, whose Patches collection holds the
 * patch panels shown in the list. When a subclass calls GetTemplateChildren after the template is
 * applied, the named list and buttons are wired. Selecting an entry moves that panel alone into
 * the tab grid. Removing one takes it out of Patches, empties the grid, disposes it and selects
 * the last remaining entry. OnApplyTemplate also subscribes to the tempo notifier and copies each
 * tempo change to the scheduler. NumberOfBars changes are re-raised through
 * INotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using SharpDX.XAudio2;
using SharpDX.XAPO;
using System.Windows.Automation.Peers;
using ScheduledXAudio2;
using SynergyControls;
using SynergyLib;

namespace XAudio2Controls
{
    public abstract class XA2PatchBase : CustomControlBase, INotifyPropertyChanged
    {
        protected Label LabelPatchControl
        {
            get
            {
                // Each part accessor searches the name scope under LayoutRoot on every call and
                // yields null if the name is absent; before the template is applied ResourceRoot
                // is null, so these accessors throw.
                return ResourceRoot.FindName("PART_LabelPatchControl") as Label;
            }
        }

        protected ListBox ListBoxPatches
        {
            get
            {
                return ResourceRoot.FindName("PART_ListBoxPatches") as ListBox;
            }
        }

        protected Button ButtonNewPatch
        {
            get
            {
                return ResourceRoot.FindName("PART_ButtonNewPatch") as Button;
            }
        }

        protected Button ButtonRemovePatch
        {
            get
            {
                return ResourceRoot.FindName("PART_ButtonRemovePatch") as Button;
            }
        }

        protected Grid TabControlGrid
        {
            get
            {
                return ResourceRoot.FindName("PART_TabControlGrid") as Grid;
            }
        }

        internal Grid miniSpectrumAnalyzerHolder;

        private bool barsGroupedToPhrase;
        public bool BarsGroupedToPhrase
        {
            get { return barsGroupedToPhrase; }
            protected set { barsGroupedToPhrase = value; }
        }

        private static void NumberOfBarsChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            // Forwards the dependency-property change to PropertyChanged, so INPC listeners see
            // NumberOfBars updates too.
            XA2PatchBase b = dependency as XA2PatchBase;
            if (b != null)
            {
                b.NotifyPropertyChanged("NumberOfBars");
            }
        }

        public static readonly DependencyProperty NumberOfBarsProperty =
            DependencyProperty.Register("NumberOfBars", typeof(int), typeof(XA2PatchBase),
            new PropertyMetadata(NumberOfBarsChanged));

        [Category("Common")]
        public int NumberOfBars
        {
            get { return (int)GetValue(NumberOfBarsProperty); }
            protected set { SetValue(NumberOfBarsProperty, value); }
        }

        internal enum CurrentlySelectedTab
        {
            Patch,
            Shape,
            Submixer,
            Pattern,
            Effects
        }

        internal Thread PatchControlThread;
        internal ObservableCollection<Control> Patches = new ObservableCollection<Control>();
        protected XA2PatchBase()
        {
            Patches.CollectionChanged += Patches_CollectionChanged;
        }

        internal override void GetTemplateChildren()
        {
            // Created once; later calls keep the existing holder.
            if (miniSpectrumAnalyzerHolder == null) { miniSpectrumAnalyzerHolder = new Grid(); }
            LabelPatchControl.Content = "[" + ToString() + "]";
            ListBoxPatches.SelectionChanged += ListBoxPatches_SelectionChanged;
            ButtonNewPatch.Click += ButtonNewPatch_Click;
            ButtonRemovePatch.Click += ButtonRemovePatch_Click;
        }

        internal bool TabShapeHasMiniSpectrum()
        {
            // Clears the whole shape panel of any patch that currently hosts the shared analyzer
            // and leaves other panels alone; the result only says whether any patch exists, not
            // whether anything was removed.
            if (Patches.Count > 0)
            {
                // The foreach casts every entry, so Patches must contain only XA2TabPanelBase
                // items.
                foreach (XA2TabPanelBase xtpb in Patches)
                {
                    if (xtpb.TabShapePanel.Children.Contains(DrumPatchControl.DynamicSpectrumAnalyzer))
                        xtpb.TabShapePanel.Children.Clear();
                }
                return true;
            }
            else return false;
        }

        private void RemoveChild(XA2TabPanelBase child)
        {
            // The grid is emptied because it shows only the selected panel, which may be the one
            // being removed; disposal comes last, once the panel is out of both the collection and
            // the grid.
            Patches.Remove(child);
            TabControlGrid.Children.Clear();
            child.Dispose();
        }

        /// <summary>
        /// The tempo notifier may not exist yet. The exception is only logged, so template
        /// application still finishes. Removing before adding keeps one subscription however
        /// often the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            try
            {
                XA2IOFront.BPMChangeNotifier.PropertyChanged -= BPMChangeNotifier_PropertyChanged;
                XA2IOFront.BPMChangeNotifier.PropertyChanged += BPMChangeNotifier_PropertyChanged;
            }
            catch (NullReferenceException)
            {
                Console.WriteLine("NullReferenceException in OnApplyTemplate() in XA2PatchBase");
            }
        }

        protected virtual void ButtonRemovePatch_Click(object sender, RoutedEventArgs e)
        {
            if (ListBoxPatches.SelectedItem != null)
            {
                XA2TabPanelBase xtpb = ListBoxPatches.SelectedItem as XA2TabPanelBase;
                xtpb.IsEnabled = false;
                RemoveChild(xtpb);
            }
            // Selects the last remaining entry, for example index 2 when three remain, which
            // raises SelectionChanged and puts that panel in the grid.
            if (ListBoxPatches.Items.Count > 0) ListBoxPatches.SelectedIndex = ListBoxPatches.Items.Count - 1;
        }

        protected virtual void ButtonNewPatch_Click(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void ListBoxPatches_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListBoxPatches.SelectedValue != null)
            {
                XA2TabPanelBase selectedcontrol = ListBoxPatches.SelectedValue as XA2TabPanelBase;
                if (TabControlGrid != null)
                {
                    // The grid shows one panel at a time, so the previous one is removed before
                    // the new one is added.
                    if (TabControlGrid.Children != null) TabControlGrid.Children.Clear();
                    if (selectedcontrol != null)
                    {
                        selectedcontrol.WasSelected_OnRaiseEvent(new RoutedEventArgs());
                        TabControlGrid.Children.Add(selectedcontrol);
                    }
                }
            }
        }

        protected void Patches_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        protected void BPMChangeNotifier_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                BPM_Slider tempo = XA2IOFront.BPMChangeNotifier as BPM_Slider;
                // The tempo is read from the notifier itself, so it must be a BPM_Slider; any
                // other type leaves tempo null and ends in the message box below.
                XA2IOFront.Scheduler.BeatsPerMinute = (float)tempo.BPM;
            }
            catch (NullReferenceException nrfe)
            {
                MessageBox.Show(nrfe.Message + "\n" + nrfe.StackTrace + "\n \n You probably tried changing the bpm before there is anything to change. try again after adding some patches", "tempo is null");
            }
        }

        //for INPC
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

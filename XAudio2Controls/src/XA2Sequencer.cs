/*
 * Runs the single bar sequencer. TotalBars, moved by the add and remove buttons, grows or shrinks
 * a row of clickable Bar controls on a canvas and keeps the registered patches' bar lists in step.
 * Patches register their bar collections in MasterBarCollection and themselves in ClientControls
 * at matching indices. When the engine turns on, SubmitNextBarToClock schedules drum hits for the
 * current bar of each patch. SubmitCallbackToClock then advances the shared CurrentBarIndex,
 * wrapping to 0, and schedules a CallbackMessage carrying SubmitNextBarToClock one bar-length
 * later, which continues the chain.
 */
using ScheduledXAudio2;
using SynergyControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace XAudio2Controls
{
    public class XA2Sequencer : CustomControlBase
    {
        private static XA2Sequencer instance;
        /// <summary>
        /// Static handlers and the registration methods reach the sequencer through the instance
        /// field, so Instance must be read before bars change or collections register.
        /// </summary>
        public static XA2Sequencer Instance { get { if (instance == null) instance = new XA2Sequencer(); return instance; } }
        private XA2Sequencer() : base()
        {
            CurrentBarIndex = 0;
            BarRepresenters = new ObservableCollection<Control>();
            BarRepresenters.CollectionChanged += BarRepresenters_CollectionChanged;


            // BarSelectedEvent is static, so raising it from anywhere sets this sequencer's
            // SelectedBar to the sender.
            BarSelectedEvent += XA2Sequencer_BarSelectedEvent;

            //Get an event called whenever the engines are on or off
            XA2IOFront.OnOffNotifier.PropertyChanged += OnOffNotifier_PropertyChanged;
        }

        /// <summary>
        /// MasterBarCollection and ClientControls are parallel: the bar list at index n belongs to
        /// the panel at index n, and SubmitNextBarToClock relies on this through IndexOf.
        /// </summary>
        public static ObservableCollection<ObservableCollection<RhythmButtonBar>> MasterBarCollection = new ObservableCollection<ObservableCollection<RhythmButtonBar>>();
        public static ObservableCollection<XA2TabPanelBase> ClientControls = new ObservableCollection<XA2TabPanelBase>();

        public static event RoutedEventHandler TotalBarsIncreasedEvent;
        //static declare an event everyone can have. 
        public static event RoutedEventHandler TotalBarsDecreasedEvent;
        //static declare an event everyone can have.
        public static event RoutedEventHandler BarSelectedEvent;

        //DependencyObject Registration and transaction attempts
        public delegate void BarChanger();

        /// <summary>
        /// The Bar controls shown on the canvas, in playback order; CurrentBarIndex indexes into
        /// this list.
        /// </summary>
        private ObservableCollection<Control> BarRepresenters;

        //Set up getter and setter for SelectedBar
        private static readonly DependencyProperty SelectedBarProperty = DependencyProperty.Register("SelectedBar", typeof(object), typeof(XA2Sequencer), new PropertyMetadata(SelectedBarChanged));
        //Get called when something Sets SelectedBar
        internal static void SelectedBarChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            XA2Sequencer instance = dependency as XA2Sequencer;
            if (instance != null)
            {
                instance.SelectedBarChanged(args.NewValue, args.OldValue);
            }
        }

        internal virtual void SelectedBarChanged(Object newvalue, Object oldvalue)
        {
            // Acts only on values that are display bars; choosing one counts as a human click, so
            // CurrentBarIndex moves too.
            if (BarRepresenters.Contains<object>(newvalue))
            {
                AnyBar_Click(newvalue, new EventArgs());
            }
        }

        //If anyone sets SelectedBar, SelectedBar does it's thing.
        public object SelectedBar
        {
            get { return GetValue(SelectedBarProperty); }
            set { SetValue(SelectedBarProperty, value); }
        }

        private void ChangeBar()
        {
            // Goes through SelectedBar, whose change callback selects the bar and sets
            // CurrentBarIndex to that bar's position.
            SelectedBar = instance.BarRepresenters[CurrentBarIndex];
        }

        internal static void TotalBarsChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            XA2Sequencer instance = dependency as XA2Sequencer;
            if (instance != null)
            {
                // The label comes from the template, so TotalBars must not change before the
                // template is applied.
                instance.TotalBarsLbl.Content = "Total Bars: " + instance.TotalBars.ToString();
                instance.TotalBarsChanged((int)args.NewValue, (int)args.OldValue);
            }
        }

        /// <summary>
        /// The bar handlers add or remove one Bar per change, so TotalBars should move by one at a
        /// time, as the buttons do. On an increase, only the first visible patch's pattern panel is
        /// refreshed, and the loop then stops. On a decrease, every patch drops a bar. Every
        /// registered client must be a WavePatchTabPanel.
        /// </summary>
        internal virtual void TotalBarsChanged(int newvalue, int oldvalue)
        {
            if (newvalue > oldvalue)
            {              
                // The first handler, added in the static constructor, appends the new display bar,
                // so it exists before any panel is refreshed.
                if(TotalBarsIncreasedEvent!=null)
                {
                    TotalBarsIncreasedEvent(instance, new RoutedEventArgs());
                }
                foreach(XA2TabPanelBase x in ClientControls)
                {
                    WavePatchTabPanel d = (WavePatchTabPanel)x;
                    if (d.IsVisible)
                    {
                        if (d.TabPatternPanel != null)
                            d.RefreshTabPatternPanel(true);
                        return;
                    }
                }
            }

            if (newvalue < oldvalue)
            {
                // The first handler drops the last display bar and resets CurrentBarIndex if
                // needed, before the panels lose their bars.
                if (TotalBarsDecreasedEvent != null)
                {
                    TotalBarsDecreasedEvent(instance, new RoutedEventArgs());
                }
                foreach (XA2TabPanelBase x in ClientControls)
                {
                    WavePatchTabPanel d = (WavePatchTabPanel)x;
                    if (d.TabPatternPanel != null)
                        d.TabPatternPanelRemoveBar();
                }
            }
        }

        public int TotalBars
        {
            get { return (int)GetValue(TotalBarsProperty); }
            set { SetValue(TotalBarsProperty, value); }
        }
        private static readonly DependencyProperty TotalBarsProperty = DependencyProperty.Register("TotalBars", typeof(int), typeof(XA2Sequencer), new PropertyMetadata(TotalBarsChanged));

        /// <summary>
        /// Subscribing here puts the sequencer's own bar handlers first in both invocation lists,
        /// ahead of any subscriber added later.
        /// </summary>
        static XA2Sequencer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(XA2Sequencer), new FrameworkPropertyMetadata(typeof(XA2Sequencer)));

            TotalBarsIncreasedEvent += XA2Sequencer_TotalBarsIncreasedEvent;
            TotalBarsDecreasedEvent += XA2Sequencer_TotalBarsDecreasedEvent;

        }

        private Thread SequencerThread { get; set; }


        public Canvas MainDisplay
        {
            get
            {
                return ResourceRoot.FindName("PART_MainDisplay") as Canvas;
            }
        }

        protected Button BtnAddBar
        {
            get
            {
                return ResourceRoot.FindName("PART_BtnAddBar") as Button;
            }
        }

        protected Button BtnRemoveBar
        {
            get
            {
                return ResourceRoot.FindName("PART_BtnRemoveBar") as Button;
            }
        }

        /// <summary>
        /// Shared by all callers; SubmitCallbackToClock writes the field directly as well as
        /// through the property.
        /// </summary>
        static int currentbarindex;
        public static int CurrentBarIndex { get { return currentbarindex; } protected set { currentbarindex = value; } }


        public delegate void BarSubmitDelegate();

        protected Label TotalBarsLbl
        {
            get
            {
                return ResourceRoot.FindName("PART_TotalBarsLbl") as Label;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            GetTemplateChildren();
        }

        internal void SubmitNextBarToClock()
        {
            // With no display bars nothing is submitted and no callback is scheduled, so the chain
            // does not start.
            if(BarRepresenters.Count<1)
            {
                //Disable Submission...
                return;
            }
            // Highlights the bar being submitted without counting as a click, leaving
            // CurrentBarIndex for the callback to advance.
            AnyBar_Click(BarRepresenters[CurrentBarIndex] as Bar, new EventArgs(), false);
            foreach (ObservableCollection<RhythmButtonBar> rbrr in MasterBarCollection)
            {
                // A collection failing any check, such as a terminal owner or an index outside the
                // display bars, ends the whole submission: later patches get no hits and no
                // callback is scheduled.
                if (XA2IOFront.IsRunning && rbrr != null && CurrentBarIndex >= 0 && CurrentBarIndex < BarRepresenters.Count && !(rbrr[CurrentBarIndex].Owner as XA2TabPanelBase).IsTerminal)
                {
                    for (int i = 0; i < rbrr[CurrentBarIndex].Pattern.Length; i++)
                    {
                        // Each step set to 1 schedules one hit, a quarter unit of clock time per
                        // step: step 6 of a bar submitted at time 10 plays at 11.5.
                        if (rbrr[CurrentBarIndex].Pattern[i] == 1 &&
                            rbrr[CurrentBarIndex].Owner == ClientControls[MasterBarCollection.IndexOf(rbrr)])
                        {
                            // Stopping reception mid-bar returns at once, leaving earlier hits
                            // scheduled but no callback.
                            if (!XA2IOFront.IsReceiving) return;
                            Clock.Instance.Schedule(new DrumMessage((DrumPatchHost)ClientControls[MasterBarCollection.IndexOf(rbrr)].SoundEngine,
                                Channel.CH_09, ClientControls[MasterBarCollection.IndexOf(rbrr)].SoundEngine.UNIT, Clock.Instance.Time + (i / 4f)));
                        }
                    }
                }
                else return;
            }
            SubmitCallbackToClock(BarRepresenters.Count);
        }

        //This gets called on the main thread after each pattern gets submitted.
        private void SubmitCallbackToClock(int _totalbars)
        {
            // Without reception the index stays put and no callback follows, so the chain ends
            // here.
            if (!XA2IOFront.IsReceiving) { return; }
            //increment the counter to the next bar
            try
            {
                // Advances with wrap-around: with 4 bars, index 2 becomes 3 and index 3 becomes 0.
                if (!(_totalbars - 1 < CurrentBarIndex + 1))
                {
                    currentbarindex++;
                }
                else { currentbarindex = 0; }

                BarSubmitDelegate newcallback = new BarSubmitDelegate(SubmitNextBarToClock);
                // A NullReferenceException is swallowed and ends the chain quietly; an empty
                // MasterBarCollection throws ArgumentOutOfRangeException instead, which reaches
                // the message box.
                try
                {
                    // The bar length is taken from the first registered pattern only, its step
                    // count over 4: a 16-step pattern times the callback at Scheduler.Time + 4.
                    CallbackMessage cm = new CallbackMessage(newcallback, CurrentBarIndex, XA2IOFront.Scheduler.Time +
                        MasterBarCollection[0][0].Pattern.Length / 4f);

                    XA2IOFront.Scheduler.Schedule(cm);
                }
                catch (NullReferenceException)
                {
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                MessageBox.Show("ArgumentOutOFRangeException while calling SubmitCallbackToClock!");
            }
        }

        internal override void GetTemplateChildren()
        {
            ConfigureButtons();
        }

        private void ConfigureButtons()
        {
            // Both buttons are wired only when the add button is found in the template.
            if (BtnAddBar != null)
            {
                BtnAddBar.Click += BtnAddBar_Click;
                BtnRemoveBar.Click += BtnRemoveBar_Click;
            }
        }

        /// <summary>
        /// Register for a Sequencer
        /// </summary>
        /// <param name="collectionHolder">The ObservableCollection to register</param>
        internal static void RegisterBarCollection(XA2TabPanelBase collectionHolder)
        {
            // The bar collection itself is the duplicate key; a second registration only shows a
            // message and adds nothing.
            if (!MasterBarCollection.Contains(collectionHolder.Bars))
            {
                MasterBarCollection.Add(collectionHolder.Bars);
                ClientControls.Add(collectionHolder);
                // Pads a newly registered patch up to TotalBars so every index the sequencer plays
                // exists in its list; 2 bars with TotalBars at 5 gets 3 more.
                while (collectionHolder.Bars.Count < instance.TotalBars)
                {
                    collectionHolder.AddNewRhythmButtonBar();
                }
            }
            else
                MessageBox.Show("MasterBarCollection already has this Bar collection! Something is not working correctly!");
        }

        /// <summary>
        /// Register a RhythmButtonBar for a public void Register.
        /// A RhythmButtonBar Represents the view when the Current Bar is changed. 
        /// RhythmButtonBar's should belong to a given UserControl - reference your usrcontrol with Owner
        /// </summary>
        /// <param name="registerer">the usercontrol registering a RhythmButtonBar</param>
        internal static RhythmButtonBar RegisterRhythmButtonBar(XA2TabPanelBase registerer)
        {
            // Builds the bar from the owner's bar and phrase ID dispensers and records the owner,
            // which SubmitNextBarToClock compares against ClientControls.
            return new RhythmButtonBar(registerer.Bar_ID_Dispenser_Property, registerer.Phrase_ID_Dispenser_Property, registerer);
        }

        private static void OnOffNotifier_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on any property change of the notifier; a stop resets to the first bar so the
            // next start plays from there.
            if (!XA2IOFront.IsRunning)
            {
                CurrentBarIndex = 0;
            }
            else
            {
                //Start the song! This is what initially starts the patterns, after hitting engine start.
                instance.SubmitNextBarToClock();
            }
        }

        private void BtnAddBar_Click(object sender, RoutedEventArgs e)
        {
            TotalBars++;
        }
        private void BtnRemoveBar_Click(object sender, RoutedEventArgs e)
        {
            // Stops at zero, so the buttons never make TotalBars negative.
            if (TotalBars < 1)
                return;

            TotalBars--;
        }

        /// <summary>
        /// Removes the last display bar, if there is one. When the current bar goes with it, the
        /// first bar becomes current, as playback wraps past the last bar.
        /// </summary>
        private static void XA2Sequencer_TotalBarsDecreasedEvent(object sender, RoutedEventArgs e)
        {
            if (instance.BarRepresenters.Count > 0)
                instance.BarRepresenters.Remove(instance.BarRepresenters[instance.BarRepresenters.Count - 1]);
            if (CurrentBarIndex >= instance.BarRepresenters.Count)
                CurrentBarIndex = 0;
        }

        private static void XA2Sequencer_TotalBarsIncreasedEvent(object sender, RoutedEventArgs e)
        {
            if (instance.BarRepresenters == null)
            {
                instance.BarRepresenters = new ObservableCollection<Control>();
            }
            Bar b = new Bar();
            // Clicks on the bar go to AnyBar_Click, making it the next bar submitted.
            b.MouseDown += instance.AnyBar_Click;
            Instance.BarRepresenters.Add(b);
        }

        private void BarRepresenters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (instance.BarRepresenters != null)
            {
                // The canvas is rebuilt from the list on every change, so it mirrors
                // BarRepresenters in order.
                instance.MainDisplay.Children.Clear();
                foreach (int x in Enumerable.Range(0, BarRepresenters.Count))
                {
                    Bar b = BarRepresenters[x] as Bar;
                    if (b != null)
                    {
                        instance.MainDisplay.Children.Add(b);
                        // Bars sit 46 units apart from the left, so bar 3 starts at 138, and
                        // vertically at half the canvas's current ActualHeight.
                        b.Margin = new Thickness(
                            (40 * x) + (6 * x), //x
                            MainDisplay.ActualHeight / 2, //y
                            0, //blank
                            0); //blank
                    }
                }
            }
        }

        private void AnyBar_Click(object sender, EventArgs e)
        {
            Bar b = sender as Bar;
            AnyBar_Click(b, e, true);
        }

        internal virtual void AnyBar_Click(object sender, EventArgs e, bool TriggeredByHuman = true)
        {
            Bar b = sender as Bar;
            // The sender must be a Bar, since b is used without a null check.
            b.Select();
            if (TriggeredByHuman)
            {
                // A click moves CurrentBarIndex to the bar's position, so the next callback
                // submits the clicked bar.
                CurrentBarIndex = BarRepresenters.IndexOf(b);
            }
        }

        private void XA2Sequencer_BarSelectedEvent(object sender, RoutedEventArgs e)
        {
            SelectedBar = sender;
        }
    }
}

/*
 * Polls an XAudio2 engine's PerformanceData once a second on a DispatcherTimer and shows the
 * chosen figures as text in status bar items inside the control's template. On each tick
 * RefreshPerformanceDataProperties copies changed figures into the public properties, whose
 * setters raise PropertyChanged, and the control's own handler stats_PropertyChanged finds the
 * item whose Uid equals the property name and rewrites its text. One string joins each figure's
 * property name, status item Uid and menu item Header, and every lookup matches on it. The
 * StatusBarItems list is shared by every handler and must exist before the first notification is
 * raised. OnApplyTemplate adds a "DisplayedStats" menu to the templated StatusBar, whose check
 * boxes toggle items on and off, and then adds the items themselves.
 */
using SharpDX.XAudio2;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace XAudio2Controls
{
   /// <summary>
   /// A WPF Control that polls its XAudio2 engine once a second and shows the chosen
   /// PerformanceData figures as status bar items. A "DisplayedStats" menu switches each figure on
   /// or off.
   /// </summary>
   [Description("Provides updates on XAudio2 PerformanceData Properties.")]
    [ToolboxItem(true)]
    [TemplatePart(Name = "XAudio2_StatusBar", Type = typeof(StatusBar))]
    [DisplayName("XAudio2 Status Bar")]
    public class XAudio2StatusBar : Control, INotifyPropertyChanged
    {
        public delegate void CheckBoxdelegate();
        /// <summary>
        /// Created in the constructor, so its Tick runs on the dispatcher of the thread that built
        /// the control, where touching the status items is allowed.
        /// </summary>
        DispatcherTimer _timer;
        /// <summary>
        /// The single engine polled on every tick; a null value makes each refresh stop the timer
        /// and show a message.
        /// </summary>
        internal XAudio2 engine;
        /// <summary>
        /// Filled from the template in GetTemplateChildren; it stays null until OnApplyTemplate
        /// runs, and OnApplyTemplate uses that null as its one-time guard.
        /// </summary>
        private StatusBar xAudio2StatusBar;
        private StatusBarItem statusBarPanel1;
        private Menu statusselect;
        /// <summary>
        /// Holds the fourteen items in display order; stats_PropertyChanged and
        /// DisplayedStatsItem_Checked both search it by Uid, so it must be built before any
        /// PropertyChanged is raised.
        /// </summary>
        private List<StatusBarItem> StatusBarItems;

        #region PerformanceDataProperties
        /// <summary>
        /// Each p_ field holds the status item for one figure, created in GetStatusBarItems, with a
        /// Uid that equals the property name beside it.
        /// </summary>
        private StatusBarItem p_ActiveSourceVoiceCount;
        /// <summary>
        /// The setter stores the assigned figure and always raises PropertyChanged. The other
        /// thirteen properties follow the same pattern.
        /// </summary>
        public int ActiveSourceVoiceCount { get { return activesourcevoicecount; } set { activesourcevoicecount = value; NotifyPropertyChanged("ActiveSourceVoiceCount"); } } 
        private StatusBarItem p_MemoryUsageInBytes;
        public int MemoryUsageInBytes { get { return memoryusageinbytes; } set { memoryusageinbytes = value; NotifyPropertyChanged("MemoryUsageInBytes"); } } 
        private StatusBarItem p_CurrentLatencyInSamples;
        public int CurrentLatencyInSamples { get { return currentlatencyinsamples; } set { currentlatencyinsamples = value; NotifyPropertyChanged("CurrentLatencyInSamples"); } } 
        private StatusBarItem p_ActiveMatrixMixCount;
        public int ActiveMatrixMixCount { get { return activematrixmixcount; } set { activematrixmixcount = value; NotifyPropertyChanged("ActiveMatrixMixCount"); } }  
        private StatusBarItem p_AudioCyclesSinceLastQuery;
        public long AudioCyclesSinceLastQuery { get { return audiocyclessincelastquery; } set { audiocyclessincelastquery = value; NotifyPropertyChanged("AudioCyclesSinceLastQuery"); } }     
        private StatusBarItem p_TotalCyclesSinceLastQuery;
        public long TotalCyclesSinceLastQuery { get { return totalcyclessincelastquery; } set { totalcyclessincelastquery = value; NotifyPropertyChanged("TotalCyclesSinceLastQuery"); } } 
        private StatusBarItem p_MaximumCyclesPerQuantum;
        public int MaximumCyclesPerQuantum { get { return maximumcyclesperquantum; } set { maximumcyclesperquantum = value; NotifyPropertyChanged("MaximumCyclesPerQuantum"); } }
        private StatusBarItem p_MinimumCyclesPerQuantum;
        public int MinimumCyclesPerQuantum { get { return minimumcyclesperquantum; } set { minimumcyclesperquantum = value; NotifyPropertyChanged("MinimumCyclesPerQuantum"); } } 
        private StatusBarItem p_GlitchesSinceEngineStarted; 
        public int GlitchesSinceEngineStarted { get { return glitchessinceenginestarted; } set { glitchessinceenginestarted = value; NotifyPropertyChanged("GlitchesSinceEngineStarted"); } } 
        private StatusBarItem p_TotalSourceVoiceCount;
        public int TotalSourceVoiceCount { get { return totalsourcevoicecount; } set { totalsourcevoicecount = value; NotifyPropertyChanged("TotalSourceVoiceCount"); } } 
        private StatusBarItem p_ActiveSubmixVoiceCount;
        public int ActiveSubmixVoiceCount { get { return activesubmixvoicecount; } set { activesubmixvoicecount = value; NotifyPropertyChanged("ActiveSubmixVoiceCount"); } }           
        private StatusBarItem p_ActiveResamplerCount;
        public int ActiveResamplerCount { get { return activeresamplercount; } set { activeresamplercount = value; NotifyPropertyChanged("ActiveResamplerCount"); } }  
        private StatusBarItem p_ActiveXmaSourceVoices; 
        public int ActiveXmaSourceVoices { get { return activexmasourcevoices; } set { activexmasourcevoices = value; NotifyPropertyChanged("ActiveXmaSourceVoices"); } } 
        private StatusBarItem p_ActiveXmaStreams;
        public int ActiveXmaStreams { get { return activexmastreams; } set { activexmastreams = value; NotifyPropertyChanged("ActiveXmaStreams"); } } 
     
        /// <summary>
        /// Backing fields start at zero, so the items read 0 until a tick brings a different
        /// figure; for example, a first poll returning 3 active source voices differs from 0 and
        /// produces "[ ActiveSourceVoiceCount 3 ]".
        /// </summary>
        int activesourcevoicecount;  
        int memoryusageinbytes; 
        int currentlatencyinsamples; 
        int activematrixmixcount; 
        long audiocyclessincelastquery;  
        long totalcyclessincelastquery;  
        int maximumcyclesperquantum; 
        int minimumcyclesperquantum;  
        int glitchessinceenginestarted; 
        int totalsourcevoicecount; 
        int activesubmixvoicecount; 
        int activeresamplercount;  
        int activexmasourcevoices; 
        int activexmastreams;
        #endregion PerformanceDataProperties

        #region MenuItems
        /// <summary>
        /// Each menu item's Header equals the Uid of the status item it controls;
        /// DisplayedStatsItem_Checked relies on that string match rather than on position.
        /// </summary>
        MenuItem m_ActiveSourceVoiceCount;   
        MenuItem m_MemoryUsageInBytes;  
        MenuItem m_CurrentLatencyInSamples; 
        MenuItem m_ActiveMatrixMixCount; 
        MenuItem m_AudioCyclesSinceLastQuery; 
        MenuItem m_TotalCyclesSinceLastQuery; 
        MenuItem m_MaximumCyclesPerQuantum;  
        MenuItem m_MinimumCyclesPerQuantum; 
        MenuItem m_GlitchesSinceEngineStarted;
        MenuItem m_TotalSourceVoiceCount;       
        MenuItem m_ActiveSubmixVoiceCount;  
        MenuItem m_ActiveResamplerCount;     
        MenuItem m_ActiveXmaSourceVoices;   
        MenuItem m_ActiveXmaStreams;         
        #endregion MenuItems

        #region CheckBox
        /// <summary>
        /// The handler is subscribed before the items are built so that the notifications raised
        /// while building them already fill in each item's text.
        /// </summary>
        public XAudio2StatusBar(XAudio2 _engine)
        {
            engine = _engine;
            _timer = new DispatcherTimer();
            this.PropertyChanged += stats_PropertyChanged;
            Initialize_Field_StatusBarItems();
            // The timer starts here as well as on Loaded; Unloaded stops it and a later Loaded
            // starts it again, including after a refresh error has stopped it.
            startTimer();
            // The engine is polled only while the bar is in a window.
            Loaded += (sender, e) => _timer.Start();
            Unloaded += (sender, e) => _timer.Stop();
        }
        Thread workerThread;
        /// <summary>
        /// Runs ThreadDoWork on a new STA thread, the apartment WPF objects require.
        /// </summary>
        void StartWorkerThread()
        {
            this.workerThread = new Thread(new ThreadStart(ThreadDoWork));
            this.workerThread.SetApartmentState(ApartmentState.STA);
            this.workerThread.Start();
        }

        /// <summary>
        /// Repeats the constructor's setup on the calling thread, with a fresh timer and a rebuilt
        /// item list that replace the fields' earlier values.
        /// </summary>
        void ThreadDoWork()
        {
            _timer = new DispatcherTimer();
            this.PropertyChanged += stats_PropertyChanged;
            Initialize_Field_StatusBarItems();
            startTimer();
        }
        #endregion CheckBox

        #region PerformanceData
        /// <summary>
        /// Lists the fourteen figure names in the same spelling as the properties, Uids and menu
        /// headers; a new figure needs a matching entry here, in GetMyValue and in both item
        /// builders.
        /// </summary>
        private static String[] GetPerformanceDataProperties()
        {
            String[] PerfPropertiesList;
            PerfPropertiesList = new String[14]{
            "ActiveSourceVoiceCount",
            "MemoryUsageInBytes",
            "CurrentLatencyInSamples",
            "ActiveMatrixMixCount",
            "AudioCyclesSinceLastQuery",
            "TotalCyclesSinceLastQuery",
            "MaximumCyclesPerQuantum",
            "MinimumCyclesPerQuantum",
            "GlitchesSinceEngineStarted",
            "TotalSourceVoiceCount",
            "ActiveSubmixVoiceCount",
            "ActiveResamplerCount",
            "ActiveXmaSourceVoices",
            "ActiveXmaStreams" 
            };

            return PerfPropertiesList;
        }

        /// <summary>
        /// Maps a figure name to its current property value, widened to long so the int and long
        /// figures share one return type. For example, "MemoryUsageInBytes" at 2048 returns 2048,
        /// and an unknown name returns 0 rather than throwing.
        /// </summary>
        private long GetMyValue(string Match)
        {
            switch (Match)
            {
                case "ActiveSourceVoiceCount":
                    return this.ActiveSourceVoiceCount;

                case "MemoryUsageInBytes":
                    return this.MemoryUsageInBytes;

                case "CurrentLatencyInSamples":
                    return this.CurrentLatencyInSamples;

                case "ActiveMatrixMixCount":
                    return this.ActiveMatrixMixCount;

                case "AudioCyclesSinceLastQuery":
                    return this.AudioCyclesSinceLastQuery;

                case "TotalCyclesSinceLastQuery":
                    return this.TotalCyclesSinceLastQuery;

                case "MaximumCyclesPerQuantum":
                    return this.MaximumCyclesPerQuantum;

                case "MinimumCyclesPerQuantum":
                    return this.MinimumCyclesPerQuantum;

                case "GlitchesSinceEngineStarted":
                    return this.GlitchesSinceEngineStarted;

                case "TotalSourceVoiceCount":
                    return this.TotalSourceVoiceCount;

                case "ActiveSubmixVoiceCount":
                    return this.ActiveSubmixVoiceCount;

                case "ActiveResamplerCount":
                    return this.ActiveResamplerCount;

                case "ActiveXmaSourceVoices":
                    return this.ActiveXmaSourceVoices;

                case "ActiveXmaStreams":
                    return this.ActiveXmaStreams;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Called on every tick; it reads the engine once and pushes only the changed figures
        /// through the property setters.
        /// </summary>
        private void RefreshPerformanceDataProperties()
        {
            try
            {
                // Each instance polls the engine handed to its constructor.
                if (engine == null) throw new XAudio2ControlsException("no Xaudio2 Engine");
                else
                {
                    // A figure is assigned only when it differs from the cached one. As a result
                    // PropertyChanged, and with it the status text, updates only for figures that
                    // changed since the last tick. Every figure comes from one query, because each
                    // query restarts the cycles counted since the last one.
                    PerformanceData data = engine.PerformanceData;
                    if (this.ActiveSourceVoiceCount != data.ActiveSourceVoiceCount) this.ActiveSourceVoiceCount = data.ActiveSourceVoiceCount;
                    if (this.MemoryUsageInBytes != data.MemoryUsageInBytes) this.MemoryUsageInBytes = data.MemoryUsageInBytes;
                    if (this.CurrentLatencyInSamples != data.CurrentLatencyInSamples) this.CurrentLatencyInSamples = data.CurrentLatencyInSamples;
                    if (this.ActiveMatrixMixCount != data.ActiveMatrixMixCount) this.ActiveMatrixMixCount = data.ActiveMatrixMixCount;
                    // The two cycle figures are long, and the comparison is done at that width;
                    // the other twelve are int.
                    if (this.AudioCyclesSinceLastQuery != data.AudioCyclesSinceLastQuery) this.AudioCyclesSinceLastQuery = data.AudioCyclesSinceLastQuery;
                    if (this.TotalCyclesSinceLastQuery != data.TotalCyclesSinceLastQuery) this.TotalCyclesSinceLastQuery = data.TotalCyclesSinceLastQuery;
                    if (this.MaximumCyclesPerQuantum != data.MaximumCyclesPerQuantum) this.MaximumCyclesPerQuantum = data.MaximumCyclesPerQuantum;
                    if (this.MinimumCyclesPerQuantum != data.MinimumCyclesPerQuantum) this.MinimumCyclesPerQuantum = data.MinimumCyclesPerQuantum;
                    if (this.GlitchesSinceEngineStarted != data.GlitchesSinceEngineStarted) this.GlitchesSinceEngineStarted = data.GlitchesSinceEngineStarted;
                    if (this.TotalSourceVoiceCount != data.TotalSourceVoiceCount) this.TotalSourceVoiceCount = data.TotalSourceVoiceCount;
                    if (this.ActiveSubmixVoiceCount != data.ActiveSubmixVoiceCount) this.ActiveSubmixVoiceCount = data.ActiveSubmixVoiceCount;
                    if (this.ActiveResamplerCount != data.ActiveResamplerCount) this.ActiveResamplerCount = data.ActiveResamplerCount;
                    if (this.ActiveXmaSourceVoices != data.ActiveXmaSourceVoices) this.ActiveXmaSourceVoices = data.ActiveXmaSourceVoices;
                    if (this.ActiveXmaStreams != data.ActiveXmaStreams) this.ActiveXmaStreams = data.ActiveXmaStreams;
                }
            }
            catch (XAudio2ControlsException ex)
            {
                // The catch handles only XAudio2ControlsException, so other exceptions from
                // reading PerformanceData leave the Tick handler unhandled. Stopping the timer
                // first keeps the message from being raised again each second.
                _timer.Stop();
                MessageBox.Show(ex.ToString());
            }
        }
        #endregion PerformanceData

        #region Timer
        /// <summary>
        /// Each call adds another Tick handler to the current timer, so calling it twice on one
        /// timer would refresh twice per tick.
        /// </summary>
        private void startTimer()
        {
            // 1000 ms sets the polling rate, so a figure such as the cycles since the last query
            // covers roughly one second of engine time.
            _timer.Interval = TimeSpan.FromMilliseconds(1000);
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();
        }
        #endregion Timer

        #region BuildingMenu
        /// <summary>
        /// The selection menu is added first and the fourteen items follow in StatusBarItems order.
        /// This needs xAudio2StatusBar to have been found in the template.
        /// </summary>
        private void buildMenu()
        {
            // Creates fresh menu items on each call and subscribes their Checked and Unchecked
            // events to the toggle handler.
            statusselect = PutMenuItemsInParentMenu(GetMenuItems());
            xAudio2StatusBar.Items.Add(statusselect);
            foreach (StatusBarItem item in StatusBarItems)
            {
                xAudio2StatusBar.Items.Add(item);
            }
        }

        /// <summary>
        /// Replaces the list with newly created items; items previously added to a status bar are
        /// not removed by this.
        /// </summary>
        private void Initialize_Field_StatusBarItems()
        {
            StatusBarItems = new List<StatusBarItem>();
            foreach (StatusBarItem item in GetStatusBarItems())
            {
                StatusBarItems.Add(item);
                // Shows the figure at once, so one that never changes is still shown.
                NotifyPropertyChanged(item.Uid);
            }
        }

        /// <summary>
        /// Builds a new item for each figure, stores it in its p_ field and returns all fourteen in
        /// display order.
        /// </summary>
        private StatusBarItem[] GetStatusBarItems()
        {
            #region StatusBarItems

            // DataContext and Tag receive a boxed copy of the figure at creation time and do not
            // follow later changes. Content is replaced by stats_PropertyChanged as soon as the
            // item is listed, and on each change of the figure. Only the first four items start
            // enabled, matching the four checked menu items.
            p_ActiveSourceVoiceCount =      new StatusBarItem{  DataContext = ActiveSourceVoiceCount,    Uid = "ActiveSourceVoiceCount",       Tag = ActiveSourceVoiceCount,        Content = this.DataContext,                         IsEnabled = true  };
            p_MemoryUsageInBytes =          new StatusBarItem { DataContext = MemoryUsageInBytes,        Uid = "MemoryUsageInBytes",           Tag = MemoryUsageInBytes,            Content = this.DataContext,                          IsEnabled = true  };
            p_ActiveMatrixMixCount =        new StatusBarItem { DataContext = ActiveMatrixMixCount,      Uid = "ActiveMatrixMixCount",         Tag = ActiveMatrixMixCount,          Content = this.DataContext,                          IsEnabled = true  };
            p_CurrentLatencyInSamples =     new StatusBarItem { DataContext = CurrentLatencyInSamples,   Uid = "CurrentLatencyInSamples",      Tag = CurrentLatencyInSamples,       Content = this.DataContext, ContentStringFormat = this.ToString(), IsEnabled = true  };
            p_AudioCyclesSinceLastQuery =   new StatusBarItem { DataContext = AudioCyclesSinceLastQuery, Uid = "AudioCyclesSinceLastQuery",    Tag = AudioCyclesSinceLastQuery,     Content = this.DataContext, ContentStringFormat = this.ToString(), IsEnabled = false };
            p_TotalCyclesSinceLastQuery =   new StatusBarItem { DataContext = TotalCyclesSinceLastQuery, Uid = "TotalCyclesSinceLastQuery",    Tag = TotalCyclesSinceLastQuery,     Content = this.DataContext, ContentStringFormat = this.ToString(), IsEnabled = false };
            p_MaximumCyclesPerQuantum =     new StatusBarItem { DataContext = MaximumCyclesPerQuantum,   Uid = "MaximumCyclesPerQuantum",      Tag = MaximumCyclesPerQuantum,       Content = this.DataContext, ContentStringFormat = this.ToString(), IsEnabled = false };
            p_MinimumCyclesPerQuantum =     new StatusBarItem { DataContext = MinimumCyclesPerQuantum,   Uid = "MinimumCyclesPerQuantum",      Tag = MinimumCyclesPerQuantum,       Content = this.DataContext, ContentStringFormat = this.ToString(), IsEnabled = false };
            p_GlitchesSinceEngineStarted =  new StatusBarItem { DataContext = GlitchesSinceEngineStarted,Uid = "GlitchesSinceEngineStarted",   Tag = GlitchesSinceEngineStarted,    Content = this.DataContext, ContentStringFormat = this.ToString(), IsEnabled = false };
            p_TotalSourceVoiceCount =       new StatusBarItem { DataContext = TotalSourceVoiceCount,     Uid = "TotalSourceVoiceCount",        Tag = TotalSourceVoiceCount,         Content = this.DataContext,                         IsEnabled = false };
            p_ActiveSubmixVoiceCount =      new StatusBarItem { DataContext = ActiveSubmixVoiceCount,    Uid = "ActiveSubmixVoiceCount",       Tag = ActiveSubmixVoiceCount,        Content = this.DataContext,                         IsEnabled = false };
            p_ActiveResamplerCount =        new StatusBarItem { DataContext = ActiveResamplerCount,      Uid = "ActiveResamplerCount",         Tag = ActiveResamplerCount,          Content = this.DataContext,                         IsEnabled = false };
            p_ActiveXmaSourceVoices =       new StatusBarItem { DataContext = ActiveXmaSourceVoices,     Uid = "ActiveXmaSourceVoices",        Tag = ActiveXmaSourceVoices,         Content = this.DataContext,                         IsEnabled = false };
            p_ActiveXmaStreams =            new StatusBarItem { DataContext = ActiveXmaStreams,          Uid = "ActiveXmaStreams",             Tag = ActiveXmaStreams,              Content = this.DataContext,                         IsEnabled = false };

            #endregion StatusBarItems

            // This order puts ActiveMatrixMixCount before CurrentLatencyInSamples, unlike the
            // menu; matching is by name, so the two orders may differ.
            StatusBarItem[] returnerz = { p_ActiveSourceVoiceCount,
            p_MemoryUsageInBytes,
            p_ActiveMatrixMixCount,
            p_CurrentLatencyInSamples,
            p_AudioCyclesSinceLastQuery,
            p_TotalCyclesSinceLastQuery,
            p_MaximumCyclesPerQuantum,
            p_MinimumCyclesPerQuantum,
            p_GlitchesSinceEngineStarted,
            p_TotalSourceVoiceCount,
            p_ActiveSubmixVoiceCount,
            p_ActiveResamplerCount,
            p_ActiveXmaSourceVoices,
            p_ActiveXmaStreams };

            return returnerz;
        }

        /// <summary>
        /// IsCheckable makes a click flip IsChecked and raise Checked or Unchecked.
        /// StaysOpenOnClick keeps the submenu open so several figures can be switched in a row. The
        /// four checked items match the four items that start enabled.
        /// </summary>
        private MenuItem[] GetMenuItems()
        {
            #region MenuItems
            m_ActiveSourceVoiceCount =      new MenuItem(){ Header = "ActiveSourceVoiceCount",      IsCheckable = true,     IsChecked = true,   StaysOpenOnClick = true  };
            m_MemoryUsageInBytes =          new MenuItem(){ Header = "MemoryUsageInBytes",          IsCheckable = true,     IsChecked = true,   StaysOpenOnClick = true  };
            m_CurrentLatencyInSamples =     new MenuItem(){ Header = "CurrentLatencyInSamples",     IsCheckable = true,     IsChecked = true,   StaysOpenOnClick = true  }; 
            m_ActiveMatrixMixCount =        new MenuItem(){ Header = "ActiveMatrixMixCount",        IsCheckable = true,     IsChecked = true,   StaysOpenOnClick = true  };
            m_AudioCyclesSinceLastQuery =   new MenuItem(){ Header = "AudioCyclesSinceLastQuery",   IsCheckable = true,     IsChecked = false,  StaysOpenOnClick = true  };
            m_TotalCyclesSinceLastQuery =   new MenuItem(){ Header = "TotalCyclesSinceLastQuery",   IsCheckable = true,     IsChecked = false,  StaysOpenOnClick = true  };
            m_MaximumCyclesPerQuantum =     new MenuItem(){ Header = "MaximumCyclesPerQuantum",     IsCheckable = true,     IsChecked = false,  StaysOpenOnClick = true  };
            m_MinimumCyclesPerQuantum =     new MenuItem(){ Header = "MinimumCyclesPerQuantum",     IsCheckable = true,     IsChecked = false,  StaysOpenOnClick = true  };
            m_GlitchesSinceEngineStarted =  new MenuItem(){ Header = "GlitchesSinceEngineStarted",  IsCheckable = true,     IsChecked = false,  StaysOpenOnClick = true  }; 
            m_TotalSourceVoiceCount =       new MenuItem(){ Header = "TotalSourceVoiceCount",       IsCheckable = true,     IsChecked = false,  StaysOpenOnClick = true  }; 
            m_ActiveSubmixVoiceCount =      new MenuItem(){ Header = "ActiveSubmixVoiceCount",      IsCheckable = true,     IsChecked = false,  StaysOpenOnClick = true  };
            m_ActiveResamplerCount =        new MenuItem(){ Header = "ActiveResamplerCount",        IsCheckable = true,     IsChecked = false,  StaysOpenOnClick = true  }; 
            m_ActiveXmaSourceVoices =       new MenuItem(){ Header = "ActiveXmaSourceVoices",       IsCheckable = true,     IsChecked = false,  StaysOpenOnClick = true  }; 
            m_ActiveXmaStreams =            new MenuItem(){ Header = "ActiveXmaStreams",            IsCheckable = true,     IsChecked = false,  StaysOpenOnClick = true  }; 
            #endregion MenuItems

            MenuItem[] returnerz = {m_ActiveSourceVoiceCount,
            m_MemoryUsageInBytes,
            m_CurrentLatencyInSamples,
            m_ActiveMatrixMixCount,
            m_AudioCyclesSinceLastQuery,
            m_TotalCyclesSinceLastQuery,
            m_MaximumCyclesPerQuantum,
            m_MinimumCyclesPerQuantum,
            m_GlitchesSinceEngineStarted,
            m_TotalSourceVoiceCount,
            m_ActiveSubmixVoiceCount,
            m_ActiveResamplerCount,
            m_ActiveXmaSourceVoices,
            m_ActiveXmaStreams };

            return returnerz;
        }

        /// <summary>
        /// Nests every figure's item under one "DisplayedStats" header inside a new Menu, stores
        /// that Menu in statusselect and returns it.
        /// </summary>
        private Menu PutMenuItemsInParentMenu(MenuItem[] menuItems)
        {
            #region putMenuItemsInParentMenu
            statusselect = new Menu();
            MenuItem parentmenu;
            parentmenu = new MenuItem() { Header = "DisplayedStats" };
            
            foreach (MenuItem menuitem in menuItems)
            {
                parentmenu.Items.Add(menuitem);
                // Both events go to one handler because it toggles the item's state rather than
                // reading IsChecked.
                menuitem.Checked += DisplayedStatsItem_Checked;
                menuitem.Unchecked += DisplayedStatsItem_Checked;
                
            }
            statusselect.Items.Add(parentmenu);
            #endregion putMenuItemsInParentMenu
            return statusselect;
        }

        private void GetTemplateChildren()
        {
            // Invoked by OnApplyTemplate.  Binds each of the named controls in the control template
            // to this class.
            // Name will be null if the control is not found.

            xAudio2StatusBar = ResourceRoot.FindName("XAudio2_StatusBar") as StatusBar;
            // buildMenu replaces whatever this lookup returns with a newly built Menu.
            statusselect = ResourceRoot.FindName("statussselect") as Menu;
            statusBarPanel1 = ResourceRoot.FindName("statusBarPanel1") as StatusBarItem;

            // No status item has this Uid, so stats_PropertyChanged changes nothing; only other
            // PropertyChanged subscribers see it.
            NotifyPropertyChanged("HasTemplateChildren");
        }

        #endregion BuildingMenu

        static XAudio2StatusBar()
        {
            // For us to inherit from Control we must override DefaultStyleKey.
            // This tells the framework where it can find our ControlTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XAudio2StatusBar), new FrameworkPropertyMetadata(typeof(XAudio2StatusBar)));
        }

        public override void OnApplyTemplate()
        {
            // OnApplyTemplate - This method is called after a call to 
            // FrameworkElement.ApplyTemplate.
            if (xAudio2StatusBar == null)
            {
                // The lookup and menu build happen once: after xAudio2StatusBar is set, a later
                // template application leaves the existing bar and items alone.
                // GetTemplateChildren needs a FrameworkElement named LayoutRoot in the template,
                // and buildMenu needs the StatusBar named XAudio2_StatusBar; otherwise these calls
                // dereference null.
                GetTemplateChildren();
                buildMenu();
                
            }
           
        }

        /// <summary>
        /// Returns null before the template is applied, when no part is named LayoutRoot, or when
        /// that part is not a FrameworkElement.
        /// </summary>
        public FrameworkElement ResourceRoot
        {
            // Return the root of the controls's visual tree.

            get
            {
                return GetTemplateChild("LayoutRoot") as FrameworkElement;
            }
        }

        /// <summary>
        /// Rewrites the text of the item whose Uid equals the changed property's name. For example,
        /// CurrentLatencyInSamples changing to 480 on an enabled item gives "[
        /// CurrentLatencyInSamples 480 ]". Names that match no item fall through and change
        /// nothing.
        /// </summary>
        void stats_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach(StatusBarItem item in StatusBarItems)
            {
                if(e.PropertyName.ToString() == item.Uid)
                {
                    if (item.IsEnabled) { item.Content = "[ " + item.Uid + " " + GetMyValue(e.PropertyName) + " ]"; }
                    // A disabled item is blanked.
                    if (!item.IsEnabled) item.Content = null;
                    // Uids are unique, so the search stops at the first match.
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the item whose Uid equals the clicked header, flips its IsEnabled and re-raises
        /// its name so the text follows at once. This keeps menu checks and item states in step
        /// only while both start alike and nothing else changes IsEnabled. For example, unchecking
        /// MemoryUsageInBytes turns its enabled item off and blanks it.
        /// </summary>
        private void DisplayedStatsItem_Checked(object sender, RoutedEventArgs e)
        {
            bool TickOn = true;
            // Only the menu items built in PutMenuItemsInParentMenu subscribe here, so the sender
            // is one of them.
            MenuItem HeaderItem = sender as MenuItem;
            foreach (StatusBarItem StatusBarItem in StatusBarItems)
            {
                if (HeaderItem.Header.ToString() == StatusBarItem.Uid)
                {
                    // TickOn is always true, so this is a plain toggle of IsEnabled. The item's
                    // text then follows at once: its figure, or blank.
                    if (StatusBarItem.IsEnabled == false) StatusBarItem.IsEnabled = true;
                    else if (StatusBarItem.IsEnabled == TickOn) StatusBarItem.IsEnabled = false;
                    NotifyPropertyChanged(StatusBarItem.Uid);
                }
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread that owns the timer, so the property setters and item
        /// updates happen there.
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            RefreshPerformanceDataProperties();
        }

        /// <summary>
        /// The control subscribes its own stats_PropertyChanged in the constructor, so every figure
        /// change also updates the items, besides reaching outside listeners.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The sender is passed as null, so handlers must identify the figure by PropertyName
        /// alone, as stats_PropertyChanged does. With no subscribers the call does nothing.
        /// </summary>
        private void NotifyPropertyChanged(String info) { if (PropertyChanged != null) { PropertyChanged(null, new PropertyChangedEventArgs(info)); } }
    }
}

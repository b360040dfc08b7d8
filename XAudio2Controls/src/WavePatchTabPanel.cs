/*
 * A tab panel that owns its own audio host and submix voice, exposes a Channel setting and keeps a
 * list of rhythm button bars for its pattern panel. The constructor creates the host and
 * subscribes to the sequencer's bar-count event, so each new sequencer bar adds one bar here;
 * Dispose marks the panel terminal, unsubscribes and releases the host.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using SharpDX.XAudio2;
using SharpDX;
using SharpDX.XAPO;
using SynergyControls;
using ScheduledXAudio2;
using SynergyLib;
using SynergyLib.DSP;



namespace XAudio2Controls
{

    public class WavePatchTabPanel : XA2TabPanelBase
    {

        #region Properties

        /// <summary>
        /// Defaults to CH_00; coercion and change notifications go to the virtual hooks below,
        /// which keep the value unchanged and do nothing unless a subclass overrides them.
        /// </summary>
        public static readonly DependencyProperty ChannelProperty = DependencyProperty.Register(
          "Channel",
          typeof(ScheduledXAudio2.Channel),
          typeof(WavePatchTabPanel),
          new UIPropertyMetadata(ScheduledXAudio2.Channel.CH_00, OnChannelChanged, OnCoerceChannel));

        [Category("Common")]
        public ScheduledXAudio2.Channel Channel
        {
            get
            {
                return (ScheduledXAudio2.Channel)GetValue(ChannelProperty);
            }
            set
            {
                SetValue(ChannelProperty, value);
            }
        }

        public ScheduledXAudio2.Channel ChannelGetter { get { return Channel; } }
        /// <summary>
        /// Null until SoundEngine exists, so it must be read only after the host is created.
        /// </summary>
        public SubmixVoice SubMixer { get { if (SoundEngine != null) return SoundEngine.SubMixer; return null; } }
        public Thread PThread { get { return PatchThread; } }

        #endregion

        #region Events

        private static object OnCoerceChannel(DependencyObject o, object value)
        {
            WavePatchTabPanel panel = o as WavePatchTabPanel;
            if (panel != null) return panel.OnCoerceChannel((ScheduledXAudio2.Channel)value);
            else return value;
        }

        private static void OnChannelChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            WavePatchTabPanel panel = o as WavePatchTabPanel;
            if (panel != null)
                panel.OnChannelChanged((ScheduledXAudio2.Channel)e.OldValue, (ScheduledXAudio2.Channel)e.NewValue);
        }

        protected virtual ScheduledXAudio2.Channel OnCoerceChannel(ScheduledXAudio2.Channel value)
        {
            return value;
        }

        protected virtual void OnChannelChanged(ScheduledXAudio2.Channel oldValue, ScheduledXAudio2.Channel newValue)
        {
        }

        #endregion

        #region XA2TabPanelBase Overrides

        /// <summary>
        /// Clearing first keeps a bar from being added twice; when visible, all bars are re-added
        /// in list order, and when hidden the panel is left empty.
        /// </summary>
        internal override void RefreshTabPatternPanel(Boolean isVisible)
        {
            if (isVisible == false)
            {
                TabPatternPanel.Children.Clear();
            }

            if (isVisible == true)
            {
                TabPatternPanel.Children.Clear();
                foreach (RhythmButtonBar rb in Bars)
                {
                    TabPatternPanel.Children.Add(rb);
                }
            }
        }

        /// <summary>
        /// Removes the last bar, so four bars become three, then rebuilds the visible panel; an
        /// empty list is left alone.
        /// </summary>
        internal override void TabPatternPanelRemoveBar()
        {
            if (Bars != null && Bars.Count > 0)
            {
                Bars.Remove(Bars[Bars.Count - 1]);
                RefreshTabPatternPanel(true);
            }
        }

        /// <summary>
        /// IsTerminal is set before the host is disposed, so code that checks the flag can stop
        /// using the engine before it goes away. The panel also stops taking new bars.
        /// </summary>
        public override void Dispose()
        {
            IsTerminal = true;
            XA2Sequencer.TotalBarsIncreasedEvent -= XA2Sequencer_TotalBarsChangedEvent;
            XA2IOFront.DisposeAHost(SoundEngine);
        }

        /// <summary>
        /// The new bar goes into Bars only and appears in the panel on the next
        /// RefreshTabPatternPanel; nothing is registered while the pattern panel does not exist.
        /// </summary>
        public override void AddNewRhythmButtonBar()
        {
            if (TabPatternPanel != null)
            {
                Bars.Add(XA2Sequencer.RegisterRhythmButtonBar(this));
            }
        }
        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Points the style lookup at XA2TabPanelBase, so this panel uses the base class's default
        /// template.
        /// </summary>
        static WavePatchTabPanel()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WavePatchTabPanel),
                                                                       new FrameworkPropertyMetadata(typeof(XA2TabPanelBase)));
        }

        public WavePatchTabPanel()
        {
            // The subscription is on a static event, so the sequencer keeps the panel reachable
            // until Dispose removes it.
            XA2Sequencer.TotalBarsIncreasedEvent += XA2Sequencer_TotalBarsChangedEvent;
            // The host is created before PrimarySubmixer is assigned because SubMixer reads it and
            // would otherwise return null.
            SoundEngine = XA2IOFront.CreateAHost();
            PrimarySubmixer = SubMixer;
            FxChain = new System.Collections.ObjectModel.Collection<EffectDescriptor>();
        }

        private void XA2Sequencer_TotalBarsChangedEvent(object sender, RoutedEventArgs e)
        {
            AddNewRhythmButtonBar();
        }

        #endregion

    } //end class

} //end namespace

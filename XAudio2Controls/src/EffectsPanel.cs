/*
 * Provides the shared behaviour of a panel that controls one effect in a submix voice's effect
 * chain. When the template is applied, GetTemplateChildren reads the parameter names from
 * EffectParams, labels the parts, and wires up to four dials, the on/off checkbox, the intensity
 * slider and the remove button, then lets a subclass attach its own parts. Turning the checkbox on
 * appends effectDescriptor to the fxChain list and pushes the whole list to Submixer; turning it
 * off removes the descriptor and pushes what remains. EffectParams must be set before the template
 * is applied, because it is read at that point.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SharpDX;
using SharpDX.XAudio2;
using SharpDX.XAPO;
using SynergyControls;
using SynergyLib;
using SynergyLib.DSP;
using System.Collections.ObjectModel;

namespace XAudio2Controls
{

    public abstract class EffectsPanel : XA2Panel
    {
        
        #region Properties

        #region Inner variables

        /// <summary>
        /// Its name is written into the effect type label by ConfigureLabels.
        /// </summary>
        internal EffectTypes effectType;
        /// <summary>
        /// The entry this panel adds to and removes from fxChain; the submix voice only ever
        /// receives it as part of a full copy of that list.
        /// </summary>
        internal EffectDescriptor effectDescriptor;
        /// <summary>
        /// Disposed when the panel is removed, after its descriptor has been taken out of fxChain.
        /// </summary>
        internal AudioProcessor Effect;
        private IEffectParams effectParams;
        /// <summary>
        /// Slot n (1 to 4) becomes 1 when parameter n has a name, which makes ConfigureRadialDials
        /// wire dial n instead of collapsing it; slots are never set back to 0.
        /// </summary>
        Byte[] ParamConfig = new Byte[5] {1,0,0,0,0};
        /// <summary>
        /// Order in this list is the order of effects in the chain sent to the submix voice.
        /// </summary>
        private Collection<EffectDescriptor> fxChain;

        #endregion

        #region EffectEnabled

        /// <summary>
        /// Reads and writes the same flag as ParameterEnabled, so the checkbox handlers and
        /// DisableParameter see one state.
        /// </summary>
        public Boolean EffectEnabled
        {
            get { return ParameterEnabled; }
            protected set { ParameterEnabled = value; }
        }

        #endregion

        #region Attached Control Widgets

        /// <summary>
        /// Each access looks the part up again by name and yields null when the template has no
        /// such element, so callers check for null.
        /// </summary>
        internal Label EffectTypeLabel { get { return ResourceRoot.FindName("PART_EffectTypeLabel") as Label; } }
        internal Label ParamLabel1 { get { return ResourceRoot.FindName("PART_ParamLabel1") as Label; } }
        internal Label ParamLabel2 { get { return ResourceRoot.FindName("PART_ParamLabel2") as Label; } }
        internal Label ParamLabel3 { get { return ResourceRoot.FindName("PART_ParamLabel3") as Label; } }
        internal Label ParamLabel4 { get { return ResourceRoot.FindName("PART_ParamLabel4") as Label; } }
        internal Slider IntensitySlider { get { return ResourceRoot.FindName("PART_IntensitySlider") as Slider; } }
        internal Button btnRemoveEffectPanel { get { return ResourceRoot.FindName("PART_btnRemoveEffectPanel") as Button; } }

       #endregion

        #region IntensitySliderValue

        /// <summary>
        /// Set from the slider as a whole number; subclasses react to it through UpdateIntensity.
        /// </summary>
        public static readonly DependencyProperty IntensitySliderValueProperty = DependencyProperty.Register(
          "IntensitySliderValue",
          typeof(double),
          typeof(EffectsPanel),
          new PropertyMetadata(new PropertyChangedCallback(IntensitySliderValueChanged)));

        /// <summary>
        /// WPF runs this only when the stored value actually changes, so each real change is
        /// forwarded to the subclass hook.
        /// </summary>
        private static void IntensitySliderValueChanged(DependencyObject dependency,
                                          DependencyPropertyChangedEventArgs args)
        {
            EffectsPanel EP = dependency as EffectsPanel;
            if (EP != null)
            {
                if (IntensitySliderValueProperty != null)
                {
                    EP.UpdateIntensity();
                }
            }
        }

        [Category("Common")]
        public double IntensitySliderValue
        {
            get
            {
                return (double)GetValue(IntensitySliderValueProperty);
            }
            protected set
            {
                SetValue(IntensitySliderValueProperty, value);
            }
        }

        #endregion

        #region ParameterLabels


        /// <summary>
        /// These four properties act only as triggers: their callbacks ignore the new value and
        /// show the readout from EffectParams instead.
        /// </summary>
        public static readonly DependencyProperty ParamLabel1ContentProperty = DependencyProperty.Register(
          "ParamLabel1Content",
          typeof(string),
          typeof(EffectsPanel),
          new PropertyMetadata(new PropertyChangedCallback(ParamLabel1ContentChanged)));

        public static readonly DependencyProperty ParamLabel2ContentProperty = DependencyProperty.Register(
          "ParamLabel2Content",
          typeof(string),
          typeof(EffectsPanel),
          new PropertyMetadata(new PropertyChangedCallback(ParamLabel2ContentChanged)));

        public static readonly DependencyProperty ParamLabel3ContentProperty = DependencyProperty.Register(
          "ParamLabel3Content",
          typeof(string),
          typeof(EffectsPanel),
          new PropertyMetadata(new PropertyChangedCallback(ParamLabel3ContentChanged)));

        public static readonly DependencyProperty ParamLabel4ContentProperty = DependencyProperty.Register(
          "ParamLabel4Content",
          typeof(string),
          typeof(EffectsPanel),
          new PropertyMetadata(new PropertyChangedCallback(ParamLabel4ContentChanged)));

        /// <summary>
        /// Writes parameter 1's readout into its label, but only while the effect is enabled and
        /// both a submix voice and the label exist; otherwise the label keeps the name set by
        /// ConfigureLabels.
        /// </summary>
        private static void ParamLabel1ContentChanged(DependencyObject dependency,
                                                      DependencyPropertyChangedEventArgs args)
        {
            EffectsPanel EP = dependency as EffectsPanel;
            if (EP != null)
            {
                if (EP.ParameterEnabled)
                {
                    if (EP.Submixer != null && EP.ParamLabel1 != null)
                    {
                        EP.ParamLabel1.Content = EP.EffectParams.GetParam1Readout();
                    }
                }
            }
        }

        private static void ParamLabel2ContentChanged(DependencyObject dependency,
                                                      DependencyPropertyChangedEventArgs args)
        {
            EffectsPanel EP = dependency as EffectsPanel;
            if (EP != null)
            {
                if (EP.ParameterEnabled)
                {
                    if (EP.Submixer != null && EP.ParamLabel2 != null)
                    {
                        EP.ParamLabel2.Content = EP.EffectParams.GetParam2Readout();
                    }
                }
            }
        }

        private static void ParamLabel3ContentChanged(DependencyObject dependency,
                                                      DependencyPropertyChangedEventArgs args)
        {
            EffectsPanel EP = dependency as EffectsPanel;
            if (EP != null)
            {
                if (EP.ParameterEnabled)
                {
                    if (EP.Submixer != null && EP.ParamLabel3 != null)
                    {
                        EP.ParamLabel3.Content = EP.EffectParams.GetParam3Readout();
                    }
                }
            }
        }

        private static void ParamLabel4ContentChanged(DependencyObject dependency,
                                                      DependencyPropertyChangedEventArgs args)
        {
            EffectsPanel EP = dependency as EffectsPanel;
            if (EP != null)
            {
                if (EP.ParameterEnabled)
                {
                    if (EP.Submixer != null && EP.ParamLabel4 != null)
                    {
                        EP.ParamLabel4.Content = EP.EffectParams.GetParam4Readout();
                    }
                }
            }
        }

        [Category("Common")]
        public string ParamLabel1Content
        {
            get
            {
                return (string)GetValue(ParamLabel1ContentProperty);
            }
            protected set
            {
                SetValue(ParamLabel1ContentProperty, value);
            }
        }

        [Category("Common")]
        public string ParamLabel2Content
        {
            get
            {
                return (string)GetValue(ParamLabel2ContentProperty);
            }
            protected set
            {
                SetValue(ParamLabel2ContentProperty, value);
            }
        }

        [Category("Common")]
        public string ParamLabel3Content
        {
            get
            {
                return (string)GetValue(ParamLabel3ContentProperty);
            }
            protected set
            {
                SetValue(ParamLabel3ContentProperty, value);
            }
        }

        [Category("Common")]
        public string ParamLabel4Content
        {
            get
            {
                return (string)GetValue(ParamLabel4ContentProperty);
            }
            protected set
            {
                SetValue(ParamLabel4ContentProperty, value);
            }
        }

        /// <summary>
        /// Supplies parameter names for labels and dial setup, and the readouts shown by the label
        /// callbacks; DetermineParamConfig and ConfigureLabels read it without a null check.
        /// </summary>
        internal IEffectParams EffectParams
        {
            get
            {
                return effectParams;
            }
            set
            {
                effectParams = value;
            }
        }
        #endregion

        internal Collection<EffectDescriptor> FxChain { get { return fxChain;} set { fxChain = value;} }

        #endregion

        #region Construction and Destruction

        protected EffectsPanel()
        {}

        #endregion


        #region Control management

        /// <summary>
        /// Wiring happens here because the named parts only exist once the template has been
        /// applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            GetTemplateChildren();
        }

        /// <summary>
        /// A parameter with a null name keeps its slot at 0, so its dial is hidden; for an effect
        /// that names only two parameters, the slots become {1,1,1,0,0} and dials 3 and 4 collapse.
        /// </summary>
        private void DetermineParamConfig()
        {
            if (EffectParams.ParamName1 != null)
            {
                ParamConfig[1] = 1;
            }

            if (EffectParams.ParamName2 != null)
            {
                ParamConfig[2] = 1; 
            }

            if (EffectParams.ParamName3 != null)
            {
               ParamConfig[3] = 1; 
            }

            if (EffectParams.ParamName4 != null)
            {
                ParamConfig[4] = 1;
            }
        }
        #endregion

        #region Generic overrides

        /// <summary>
        /// The return value becomes ParameterEnabled. The descriptor is appended and the full list
        /// is copied into an array, because SetEffectChain replaces the voice's whole chain; with
        /// two effects already present, this panel's effect becomes the third. Without a submix
        /// voice or a list, nothing changes and false keeps the panel disabled.
        /// </summary>
        protected override Boolean EnableParameter()
        {
            if (Submixer != null && fxChain != null)
            {
                fxChain.Add(effectDescriptor);
                EffectDescriptor[] effectDes = new EffectDescriptor[fxChain.Count];
                for (int i = 0; i < fxChain.Count; i++)
                {
                    effectDes[i] = fxChain[i];
                }
                Submixer.SetEffectChain(effectDes);

                return true;
            }
            return false;
        }

        /// <summary>
        /// The return value becomes ParameterEnabled, so false means the effect is now off, and
        /// true means it stays on because the voice, the list or the enabled state was missing.
        /// </summary>
        protected override Boolean DisableParameter()
        {
            if (Submixer != null && EffectEnabled && fxChain != null)
            {
                // Collection.Remove takes out the first matching entry and does nothing if the
                // entry is absent.
                fxChain.Remove(effectDescriptor);
               
                if(fxChain.Count > 0)
                {
                  EffectDescriptor[] effectDes = new EffectDescriptor[fxChain.Count];
                  for (int i = 0; i < fxChain.Count; i++)
                  {
                    effectDes[i] = fxChain[i];
                   }
                  Submixer.SetEffectChain(effectDes);
                }
                else
                {
                    // Passing null clears the chain when this was the last effect, instead of
                    // sending an empty array.
                    Submixer.SetEffectChain(null);
                }
                
                return false;
            }
            return true;
        }

        private void ConfigureLabels()
        {
            if (EffectTypeLabel != null) EffectTypeLabel.Content = effectType.ToString(); 
            if (ParamLabel1 != null) ParamLabel1.Content = EffectParams.ParamName1;
            if (ParamLabel2 != null) ParamLabel2.Content = EffectParams.ParamName2;
            if (ParamLabel3 != null) ParamLabel3.Content = EffectParams.ParamName3;
            if (ParamLabel4 != null) ParamLabel4.Content = EffectParams.ParamName4;
        }

        /// <summary>
        /// Dials whose slot is 1 report angle changes into their DialAngle property; dials whose
        /// slot is 0 get zero height so they take up no space.
        /// </summary>
        private void ConfigureRadialDials()
        {
            if (RadialDial1 != null)
            {
                switch (ParamConfig[1])
                {
                    case 1: if (RadialDial1 != null) RadialDial1.PropertyChanged += RadialDial1_PropertyChanged; break;
                    case 0: RadialDial1.Height = 0; break;
                }
            }

            if (RadialDial2 != null)
            {
                switch (ParamConfig[2])
                {
                    case 1: if (RadialDial2 != null) RadialDial2.PropertyChanged += RadialDial2_PropertyChanged; break;
                    case 0: RadialDial2.Height = 0; break;
                }
            }

            if (RadialDial3 != null)
            {
                switch (ParamConfig[3])
                {
                    case 1: if (RadialDial3 != null) RadialDial3.PropertyChanged += RadialDial3_PropertyChanged; break;
                    case 0: RadialDial3.Height = 0; break;
                }
            }

            if (RadialDial4 != null)
            {
                switch (ParamConfig[4])
                {
                    case 1: if (RadialDial4 != null) RadialDial4.PropertyChanged += RadialDial4_PropertyChanged; break;
                    case 0: RadialDial4.Height = 0; break;
                }

            }

        }

        /// <summary>
        /// Both events share one handler, which toggles on the current ParameterEnabled rather than
        /// on IsChecked.
        /// </summary>
        private void ConfigureCheckBox()
        {
            if (OnOffCheckbox != null)
            {
                OnOffCheckbox.Checked += OnOffCheckbox_Checked;
                OnOffCheckbox.Unchecked += OnOffCheckbox_Checked;
            }

        }

        private void ConfigurebtnRemoveEffectPanel()
        {
            if (btnRemoveEffectPanel != null) btnRemoveEffectPanel.Click += new RoutedEventHandler(btnRemoveEffectPanel_Click);
        }

        private void ConfigureIntensitySlider()
        {
            if (IntensitySlider != null) IntensitySlider.ValueChanged += IntensitySlider_ValueChanged;
        }

        /// <summary>
        /// DetermineParamConfig must run before ConfigureRadialDials, which reads ParamConfig;
        /// GetSpecialChildren runs last so subclasses see the common parts already wired.
        /// </summary>
        internal override void GetTemplateChildren()
        {
            DetermineParamConfig();    
            ConfigureLabels();     
            ConfigureRadialDials();
            ConfigureCheckBox();
            ConfigureIntensitySlider();
            ConfigurebtnRemoveEffectPanel();
            GetSpecialChildren();
        }

        /// <summary>
        /// Hook for subclasses to look up and wire their own template parts.
        /// </summary>
        protected virtual void GetSpecialChildren() { }

        #endregion

        #region Generic Delegates

        /// <summary>
        /// The remove button is usable only while the effect is off, so an effect still in the
        /// active chain cannot be disposed through it.
        /// </summary>
        protected override void CheckboxCollateral()
        {
            if (ParameterEnabled)
            {
                btnRemoveEffectPanel.IsEnabled = false;
            }
            else
            {
                btnRemoveEffectPanel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Hook for subclasses to apply IntensitySliderValue to their effect.
        /// </summary>
        protected virtual void UpdateIntensity() { }

        private void IntensitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            // The cast drops the fraction, so moving from 3.2 to 3.7 stores 3 both times and never
            // reaches UpdateIntensity; only crossing to 4 does.
            IntensitySliderValue = (int)e.NewValue;
        }

        /// <summary>
        /// Acts only while the effect is off. The descriptor is removed from the list first, then
        /// the effect is disposed and the panel is taken out of the StackPanel that
        /// UIHelper.FindParent returns for ResourceRoot.
        /// </summary>
        private void btnRemoveEffectPanel_Click(object sender, RoutedEventArgs e)
        {
            if (!ParameterEnabled)
            {
                fxChain.Remove(effectDescriptor);
                
                Effect.Dispose();
                StackPanel parentstackPanel = UIHelper.FindParent<StackPanel>(ResourceRoot);
                parentstackPanel.Children.Remove(this);
            }
        } 

        #endregion

    } //end class
    
} //end namespace

/*
 * Controls a tremolo effect through one dial and the intensity slider. When ParameterEnabled is
 * set, UpdateParameters reads Param1, whose getter refreshes the first label, and sends it as the
 * modulation frequency to the TremoloEffect held in trem. UpdateIntensity separately copies the
 * slider value into the effect's Intensity. The remaining Param slots are plain properties that
 * nothing here sends.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SharpDX.XAudio2;

namespace XAudio2Controls
{
    public class TremoloPanel : EffectsPanel, IEffectParams
    {
        static TremoloPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TremoloPanel), new FrameworkPropertyMetadata(typeof(EffectsPanel)));
        }

        public TremoloPanel(SubmixVoice submixer, Collection<EffectDescriptor> fxChainReference)
        {
            FxChain = fxChainReference;
            EffectParams = this;
            effectType = SynergyLib.DSP.EffectTypes.Tremolo;
            Submixer = submixer;
            Effect = new TremoloEffect();
            trem = (TremoloEffect)Effect;
            effectDescriptor = new EffectDescriptor(Effect);

        }

        protected override void UpdateParameters()
        {

            if (ParameterEnabled)
            {

                // Only the modulation frequency is set. Other fields are left unset by this
                // initializer.
                var parameters = new TremoloParams
                {
                    ModulationFrequency = Param1,
                    
                };
                trem.Parameters = parameters;
            }
        }


      protected override void UpdateIntensity()
        {
            // The slider value is cast to float for the effect's Intensity.
            trem.Intensity = (float)IntensitySliderValue;
        }
        public float ModFreq
        {
            // The dial angle is divided by 360 and multiplied by 20, so 36 degrees gives 0.1 * 20
            // = 2 Hz.
            get { return (DialAngle1 / 360) * 20f; }
        }

        public TremoloEffect trem { get; set; }

        public float Param1
        {
            get
            {
                ParamLabel1Content = GetParam1Readout();
                return ModFreq;
            }
        }

        public float Param2 { get; set; }

        public float Param3 { get; set; }

        public float Param4 { get; set; }

        public string ParamName1
        {
            get
            {
                return "ModFreq";
            }
        }

        public string ParamName2
        {
            get
            {
                // Slot two has no parameter, so its name comes back null from the readout.
                return GetParam2Readout();
            }
        }

        public string ParamName3
        {
            get
            {
                return GetParam3Readout();
            }
        }

        public string ParamName4
        {
            get
            {
                return GetParam4Readout();
            }
        }

        public string GetParam1Readout()
        {
            return Math.Round(ModFreq, 2) + "Hz";
        }

        public string GetParam2Readout()
        {
            return null;
        }

        public string GetParam3Readout()
        {
            return null;
        }

        public string GetParam4Readout()
        {
            return null;
        }
    }
}

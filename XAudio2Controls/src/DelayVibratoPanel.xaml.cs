/*
 * Drives a delay-vibrato effect from two dials. Each dial angle is scaled to a value, and
 * UpdateParameters packs those values into a DelayVibratoParams that it sets on the effect held in
 * delvib. The Param getters also refresh the matching label text before they return, so every push
 * of parameters updates the readouts too. The constructor must assign Effect before it casts it
 * into delvib and wraps it in the descriptor. Slots three and four carry no value to the effect.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SharpDX.XAudio2;

namespace XAudio2Controls
{
    public class DelayVibratoPanel : EffectsPanel, IEffectParams
    {
        static DelayVibratoPanel()
        {
            // Points the default style key at EffectsPanel, so this panel reuses the shared
            // EffectsPanel template instead of needing one keyed on its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DelayVibratoPanel), new FrameworkPropertyMetadata(typeof(EffectsPanel)));
        }
        public DelayVibratoPanel(SubmixVoice submixer, Collection<EffectDescriptor> fxChainReference)
        {
            FxChain = fxChainReference;
            EffectParams = this;
            effectType = SynergyLib.DSP.EffectTypes.Delay_Vibrato;
            Submixer = submixer;
            Effect = new DelayVibratoEffect();
            delvib = (DelayVibratoEffect)Effect;
            effectDescriptor = new EffectDescriptor(Effect);
        }

        protected override void UpdateParameters()
        {

            // Nothing is sent while ParameterEnabled is false. Reading the Param getters is also
            // what refreshes the labels, so the labels are not updated either.
            if (ParameterEnabled)
            {
                var parameters = new DelayVibratoParams
                {
                    ModFreq = Param1,
                    DelayMS = Param2,
                };
                delvib.Parameters = parameters;
            }


        }

        public float ModFreq
        {
            // The dial angle is divided by 360 and multiplied by 14, so a 90 degree dial gives
            // 0.25 * 14 = 3.5.
            get { return (DialAngle1 / 360) * 14.0f; }
        }

        public float DelayMS
        {
            get { return (DialAngle2 / 360) * 10f; }
        }

        public DelayVibratoEffect delvib { get; set; }

        public float Param1
        {
            get
            {
                ParamLabel1Content = GetParam1Readout();
                return ModFreq;
            }
        }

        public float Param2
        {
            get
            {
                ParamLabel2Content = GetParam2Readout();
                return DelayMS;
            }
        }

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
                return "Width";
            }
        }

        public string ParamName3
        {
            get
            {
                // There is no third parameter, so the name is taken from a readout that returns
                // null.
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
            return Math.Round(DelayMS, 2) + "ms";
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

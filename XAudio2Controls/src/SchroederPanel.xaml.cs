/*
 * Feeds a Schroeder effect from four dials, each reduced to the bare fraction of its angle over
 * 360 with no further scaling. UpdateParameters reads all four Param getters, which write their
 * labels as a side effect, and assigns a new SchroederParams to the effect held in shroedin.
 * Unlike the panels that test ParameterEnabled, this one pushes parameters every time it is
 * called.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SharpDX.XAudio2;

namespace XAudio2Controls
{
    public class SchroederPanel : EffectsPanel, IEffectParams
    {
        static SchroederPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SchroederPanel), new FrameworkPropertyMetadata(typeof(EffectsPanel)));
        }

        public SchroederPanel(SubmixVoice submixer, Collection<EffectDescriptor> fxChainReference)
        {
            FxChain = fxChainReference;
            EffectParams = this;
            effectType = SynergyLib.DSP.EffectTypes.Schroeder;
            Submixer = submixer;
            Effect = new SchroederEffect();
            shroedin = (SchroederEffect)Effect;
            effectDescriptor = new EffectDescriptor(Effect);
        }

        protected override void UpdateParameters()
        {
            // The initializer sets labels 1 to 4 in turn as it reads each getter. The value given
            // to DelayMs is the raw dial fraction, not a time scaled to milliseconds.
            var parameters = new SchroederParams
            {
                CombGain = Param1,
                AllpassGain = Param2,
                f = Param3,
                DelayMs = Param4
            };

            shroedin.Parameters = parameters;
        }

        //This is Dial 1 of the control.
        public float CombGain
        {
            // A 270 degree dial gives a gain of 0.75.
            get { return (DialAngle1 / 360); }
        }

        //This is Dial 2 of the control.
        public float AllpassGain
        {
            get { return (DialAngle2 / 360); }
        }

        //This is dial 3 of the control.
        public float f
        {
            get { return (DialAngle3 / 360); }
        }

        //this is dial 4 of the control
        public float DelayMS
        {
            // This is the same raw fraction as the other dials, so 90 degrees gives 0.25, which is
            // passed on unchanged as the delay value.
            get { return (DialAngle4/360); }
        }

        public SchroederEffect shroedin { get; set; }

        public float Param1
        {
            get
            {
                ParamLabel1Content = GetParam1Readout();
                return CombGain;
            }
        }

        public float Param2
        {
            get
            {
                ParamLabel2Content = GetParam2Readout();
                return AllpassGain;
            }
        }

        public float Param3
        {
            get
            {
                ParamLabel3Content = GetParam3Readout();
                return f;
            }
        }

        public float Param4
        {
            get
            {
                ParamLabel4Content = GetParam4Readout();
                return DelayMS;
            }
        }

        public string ParamName1
        {
            get
            {
                return "CombGain";
            }
        }

        public string ParamName2
        {
            get
            {
                return "AllpassGain";
            }
        }

        public string ParamName3
        {
            get
            {
                return "f";
            }
        }

        public string ParamName4
        {
            get
            {
                return "Delay";
            }
        }

        public string GetParam1Readout()
        {
            // Rounded to two places with no unit, so 0.753 shows as 0.75. ToString follows the
            // current culture's decimal separator.
            return Math.Round(CombGain, 2).ToString();
        }

        public string GetParam2Readout()
        {
            return Math.Round(AllpassGain, 2).ToString();
        }

        public string GetParam3Readout()
        {
            return Math.Round(f, 2).ToString();
        }

        public string GetParam4Readout()
        {
            // Shown as a plain fraction to two places with no unit, matching the value sent to the
            // effect.
            return Math.Round(DelayMS, 2).ToString();
        }
    }
}

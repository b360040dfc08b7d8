/*
 * Maps two dial angles onto frequencies for a ring modulation effect: the first dial's fraction is
 * scaled by 440 and the second by 880. When ParameterEnabled is set, UpdateParameters reads Param1
 * and Param2, whose getters refresh the two labels before they return the values. It then assigns
 * the result to the effect kept in rm. Intensity updates are overridden to do nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SharpDX.XAudio2;

namespace XAudio2Controls
{
    public class RingModulationPanel : EffectsPanel, IEffectParams
    {
        static RingModulationPanel()
        {
            // Reuses the EffectsPanel default style rather than one keyed on this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RingModulationPanel), new FrameworkPropertyMetadata(typeof(EffectsPanel)));
        }

        public RingModulationPanel(SubmixVoice submixer, Collection<EffectDescriptor> fxChainReference)
        {
            FxChain = fxChainReference;
            EffectParams = this;
            effectType = SynergyLib.DSP.EffectTypes.Ring_Modulation;
            Submixer = submixer;
            Effect = new RingModulationEffect();
            // A typed handle to the same effect instance, so parameters can be set without a cast
            // each time.
            rm = (RingModulationEffect)Effect;
            effectDescriptor = new EffectDescriptor(Effect);

        }

        protected override void UpdateParameters()
        {
            if (ParameterEnabled)
            {
                var parameters = new RingModulationParams
                {
                    ModFreq = Param1,
                    RingFreq = Param2
                };
                rm.Parameters = parameters;
            }
        }

        /// <summary>
        /// An empty override that does not call the base version, so intensity slider changes reach
        /// nothing here.
        /// </summary>
        protected override void UpdateIntensity()
        {
            
        }

        //Dial1 control, ModFreq
        public float ModFreq
        {
            // Half a turn, 180 degrees, gives 0.5 * 440 = 220.
            get { return (DialAngle1 / 360) * 440f; }
        }

        //Dial2 control, Ring Mod Freq
        public float RingFreq
        {
            // The same 180 degree angle on this dial gives 440, because its scale is twice the
            // first dial's.
            get { return (DialAngle2 / 360) * 880f; }
        }

        public RingModulationEffect rm { get; set; }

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
                return RingFreq;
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
                return "RingFreq";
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
            // Rounded to two places with an Hz suffix, so 220 shows as 220Hz.
            return Math.Round(ModFreq, 2) + "Hz";
        }

        public string GetParam2Readout()
        {
            return Math.Round(RingFreq, 2) + "Hz";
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

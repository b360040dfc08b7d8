/*
 * Drives a shelving/peak filter from three dials: gain is scaled by 24.4, cutoff is the raw
 * fraction of the angle, and Q is scaled by the submix voice's input sample rate. UpdateParameters
 * builds a ShelvingPeakFilterParams from Param1 to Param3 every time it runs, with no
 * ParameterEnabled check. The getters update the three labels as they are read. Q depends on
 * Submixer, so Submixer must be set before any update.
 */
using System.Collections.ObjectModel;
using System.Windows;
using SharpDX.XAudio2;

namespace XAudio2Controls
{
    public class ShelvingPeakFilterPanel : EffectsPanel, IEffectParams
    {
        static ShelvingPeakFilterPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ShelvingPeakFilterPanel), new FrameworkPropertyMetadata(typeof(EffectsPanel)));
        }

        public ShelvingPeakFilterPanel(SubmixVoice submixer, Collection<EffectDescriptor> fxChainReference)
        {
            FxChain = fxChainReference;
            EffectParams = this;
            effectType = SynergyLib.DSP.EffectTypes.Shelving_Peak_Filter;
            Submixer = submixer;
            Effect = new ShelvingPeakFilter();
            spFilter = (ShelvingPeakFilter)Effect;
            effectDescriptor = new EffectDescriptor(Effect);
        }

        protected override void UpdateParameters()
        {
            spFilter.Parameters = new ShelvingPeakFilterParams { G = Param1, Fc = Param2, Q = Param3 };
        }

        // Dial 1, G parameter in [0,24]
        public float G
        {
            // 180 degrees gives 0.5 * 24.4 = 12.2.
            get { return (DialAngle1 / 360) * 24.4f; } //Experimental, "real" is 24. 
        }

        // Dial 2, Cutoff freq [0,1]
        public float Fc
        {
            // The raw fraction is passed as is, so 90 degrees gives 0.25.
            get { return (DialAngle2 / 360); } //Top freq is the "1" which is Nyquist
        }

        // Dial 3, Q [0,sampling rate]
        public float Q
        {
            // Abs makes a negative angle yield a positive Q. At a 48000 Hz input rate, 90 degrees
            // gives 0.25 * 48000 = 12000. VoiceDetails is read from Submixer on every call.
            get { return System.Math.Abs(DialAngle3/360) * Submixer.VoiceDetails.InputSampleRate; }
        }

        public ShelvingPeakFilter spFilter { get; set; }

        public float Param1
        {
            get
            {
                ParamLabel1Content = GetParam1Readout();
                return G;
            }
        }

        public float Param2
        {
            get
            {
                ParamLabel2Content = GetParam2Readout();
                return Fc;
            }
        }

        public float Param3
        {
            get
            {
                ParamLabel3Content = GetParam3Readout();
                return Q;
            }
        }

        public float Param4 { get; set; }

        public string ParamName1
        {
            get
            {
                return "G";
            }
        }

        public string ParamName2
        {
            get
            {
                return "Fc";
            }
        }

        public string ParamName3
        {
            get
            {
                return "Q";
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
            // Four places keep small gain steps visible, so 12.2 shows as 12.2db.
            return System.Math.Round(G, 4) + "db";
        }

        public string GetParam2Readout()
        {
            return System.Math.Round(Fc, 3) + "Hz";
        }

        public string GetParam3Readout()
        {
            // Rounded to two places, so 12000 shows as 12000 followed by the 1/Q suffix.
            return System.Math.Round(Q, 2) + "1/Q";
        }

        public string GetParam4Readout()
        {
            return null;
        }
    }
}

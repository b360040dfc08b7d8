/*
 * Turns three dial angles into flanger settings (delay, feedback and oscillator rate).
 * UpdateParameters pushes them into the FlangerEffect held in flange whenever it runs with
 * ParameterEnabled set. Each Param getter writes its label text before it returns the scaled
 * value, so a push also refreshes the readouts. The delay is carried in seconds, while its readout
 * shows milliseconds.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SharpDX.XAudio2;

namespace XAudio2Controls
{
    public class FlangerPanel : EffectsPanel, IEffectParams
    {
        static FlangerPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlangerPanel), new FrameworkPropertyMetadata(typeof(EffectsPanel)));
        }

        public FlangerPanel(SubmixVoice submixer, Collection<EffectDescriptor> fxChainReference)
        {
            FxChain = fxChainReference;
            EffectParams = this;
            effectType = SynergyLib.DSP.EffectTypes.Flanger;
            Submixer = submixer;
            Effect = new FlangerEffect();
            flange = (FlangerEffect) Effect;
            effectDescriptor = new EffectDescriptor(Effect);
        }

        protected override void UpdateParameters()
        {

            // The initializer reads Param1 to Param3 in order, which also sets label contents 1 to
            // 3. The fourth slot is not sent.
            if (ParameterEnabled)
            {
                var parameters = new FlangerParams
                    {
                        DelayMS = Param1,
                        Feedback = Param2,
                        Rate = Param3
                    };

                flange.Parameters = parameters;
            } 
            
        }

        // Dial 1 control, DelayMs
        private float MaxDelayInSeconds
        {
            // 1/1000 * 14 = 0.014, a ceiling of 14 ms expressed in seconds.
            get { return (1f/1000)*14; }
        }

        private float MaxOscillatorRateInHz
        {
            get { return 5f; }
        }

        public float DelayMS
        {
            // The value is in seconds despite the name, so 180 degrees gives 0.5 * 0.014 = 0.007.
            get { return (DialAngle1 / 360)*MaxDelayInSeconds; } //Note the first 14 is the delay in milliseconds
        }

         // Dial2, Feedback (0-1) - 1 == Infinite for a Mono Signal
        public float Feedback
             {
            get { return (DialAngle2 / 360); }
             }

         // Dial3, Rate
        public float Rate
        {
            get
            {
                // A 72 degree dial gives 0.2 * 5 = 1 Hz.
                return (DialAngle3/360)*MaxOscillatorRateInHz;
            }
             }

        public FlangerEffect flange { get; set; }

        public float Param1
        {
            get
            {
                ParamLabel1Content = GetParam1Readout();
                return DelayMS;
            }
        }

        public float Param2
        {
            get
            {
                ParamLabel2Content = GetParam2Readout();
                return Feedback;
            }
        }

        public float Param3
        {
            get
            {
                ParamLabel3Content = GetParam3Readout();
                return Rate;
            }
        }

        public float Param4 { get; set; }

        public string ParamName1
        {
            get
            {
                return "Delay";
            }
        }

        public string ParamName2
        {
            get
            {
                return "Feedback";
            }
        }

        public string ParamName3
        {
            get
            {
                return "Rate";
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
            // Rounds the value in seconds to four places and then scales it to ms, so 0.007
            // becomes 7 ms. Rounding to four places keeps a tenth of a millisecond.
            return (Math.Round(DelayMS, 4)*1000) + "ms";
        }

        public string GetParam2Readout()
        {
            // A feedback of 0.5 rounds to 0.5 and shows as 50%. Three places keep a tenth of a
            // percent.
            return (Math.Round(Feedback, 3)*100) + "%";
        }

        public string GetParam3Readout()
        {
            return Math.Round(Rate, 2) + "Hz";
        }

        public string GetParam4Readout()
        {
            return null;
        }
    }
}

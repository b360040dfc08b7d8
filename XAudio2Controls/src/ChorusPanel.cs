/*
 * Provides a chorus effect panel that turns three dial angles and a voice-count combo box into
 * chorus parameters for a chorus effect. GetSpecialChildren puts the combo box in the fourth
 * parameter slot. UpdateParameters builds the parameter set from Param1 to Param4, and each of
 * those getters refreshes its readout label before returning its value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SharpDX.XAudio2;
using SynergyLib.DSP;

namespace XAudio2Controls
{
	public class ChorusPanel : EffectsPanel, IEffectParams
	{
		static ChorusPanel()
		{
			// Points the default style key at EffectsPanel, so this panel uses its base class's
			// template.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ChorusPanel),
				new FrameworkPropertyMetadata(typeof(EffectsPanel)));
		}

		public ChorusPanel(SubmixVoice submixer, System.Collections.ObjectModel.Collection<EffectDescriptor> fxChainReference)
		{
			this.FxChain = fxChainReference;
			this.EffectParams = this;
			this.effectType = EffectTypes.Chorus;
			this.Submixer = submixer;

			// The same instance is kept as Effect, typed as chorus for parameter assignment, and
			// wrapped by the descriptor.
			this.Effect = new ChorusEffect();
			this.chorus = this.Effect as ChorusEffect;

			this.effectDescriptor = new SharpDX.XAudio2.EffectDescriptor(this.Effect);
		}

		protected override void GetSpecialChildren()
		{
			// The fourth slot gets a combo box instead of a dial, offering 1 to 8 voices with 2
			// preselected.
			var panel = this.ResourceRoot.FindName("PART_BorderParam4") as Border;
			this.voicesComboBox = new ComboBox
			{
				ItemsSource = new int[] { 1, 2, 3, 4, 5, 6, 7, 8 },
				SelectedValue = 2,
			};
			this.voicesComboBox.SelectionChanged += new SelectionChangedEventHandler(this.voicesComboBox_SelectionChanged);
			panel.Child = this.voicesComboBox;
		}

		void voicesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Voices reads SelectedValue, so the selection is copied there before the parameters
			// are rebuilt.
			this.voicesComboBox.SelectedValue = this.voicesComboBox.SelectedItem;
			this.UpdateParameters();
		}

		protected override void UpdateParameters()
		{
			// When disabled, nothing reaches the effect and the labels are not refreshed.
			if (this.ParameterEnabled)
			{
				// Param4 turns the int voice count into a float, and the cast restores the count.
				var newParams = new ChorusParams()
				{
					DelayMS = this.Param1,
					Feedback = this.Param2,
					Rate = this.Param3,
					Voices = (int)Param4,
				};
				chorus.Parameters = newParams;
			}
		}

		private float MaxDelayInSeconds { get { return 0.125f; } }
		private float MaxOscillatorRateInHz { get { return 1f; } }

		/// <returns>0 - 0.125 seconds</returns>
		public float DelayMS
		{
			// The value is in seconds: a dial at 180 degrees gives 0.5 × 0.125 = 0.0625.
			get { return (this.DialAngle1 / 360) * this.MaxDelayInSeconds; }
		}

	    public float Feedback
	    {
			get { return this.DialAngle2 / 360f; }
	    }

		/// <returns>0-1 Hz</returns>
		public float Rate
		{
			get
			{
				return (this.DialAngle3 / 360) * this.MaxOscillatorRateInHz;
			}
		}

		public int Voices
		{
			get { return (int)this.voicesComboBox.SelectedValue; }
		}

		public float Param1
		{
			get
			{
				this.ParamLabel1Content = this.GetParam1Readout();
				return this.DelayMS;
			}
		}

		public float Param2
		{
			get 
			{
				this.ParamLabel2Content = GetParam2Readout();
				return this.Feedback;
			}
		}

		public float Param3
		{
			get
			{
				this.ParamLabel3Content = this.GetParam3Readout();
				return this.Rate;
			}
		}

		public float Param4
		{
			get 
			{
				this.ParamLabel4Content = this.GetParam4Readout();
				return this.Voices;
			}
		}

		public string ParamName1 { get { return "Delay"; } }
		public string ParamName2 { get { return "Feedback"; } }
		public string ParamName3 { get { return "Rate"; } }
		public string ParamName4 { get { return "Voices"; } }

		public string GetParam1Readout()
		{
			// Rounds seconds to four places, then converts to milliseconds, so 0.0625 reads as
			// 62.5ms.
			return ((Math.Round(this.DelayMS, 4)) * 1000).ToString() + "ms";
		}

		public string GetParam2Readout()
		{
			return ((Math.Round(this.Feedback, 3)) * 100).ToString() + "%";
		}

		public string GetParam3Readout()
		{
			return Math.Round(this.Rate, 2).ToString() + "Hz";
		}

		public string GetParam4Readout()
		{
			return this.Voices.ToString();
		}

		ComboBox voicesComboBox;
		public ChorusEffect chorus { get; set; }


	}
}

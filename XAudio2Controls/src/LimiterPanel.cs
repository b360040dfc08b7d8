/*
 * Provides a limiter effect panel that maps four dial angles to slope, release, attack and
 * threshold values for a limiter effect. The constructor creates the effect and its descriptor and
 * records the submix voice and the shared effect chain. UpdateParameters reads Param1 to Param4,
 * each of which refreshes its label first, and assigns them as one parameter set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SharpDX.XAudio2;
using SynergyLib.DSP;

namespace XAudio2Controls
{
	public class LimiterPanel : EffectsPanel, IEffectParams
	{
		static LimiterPanel()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(LimiterPanel),
				new FrameworkPropertyMetadata(typeof(EffectsPanel)));
		}

		public LimiterPanel(SubmixVoice submixer, System.Collections.ObjectModel.Collection<EffectDescriptor> fxChainReference)
		{
			this.FxChain = fxChainReference;
			this.EffectParams = this;
			this.effectType = EffectTypes.Limiter;
			this.Submixer = submixer;

			this.Effect = new LimiterEffect();
			this.limiter = this.Effect as LimiterEffect;

			this.effectDescriptor = new SharpDX.XAudio2.EffectDescriptor(this.Effect);
		}

		protected override void UpdateParameters()
		{
			if (this.ParameterEnabled)
			{
				var newParams = new LimiterParams()
				{
					Slope = this.Param1,
					Release = this.Param2,
					Attack = this.Param3,
					Threshhold = this.Param4
				};
				// The whole set is replaced at once, and only while ParameterEnabled is true.
				this.limiter.Parameters = newParams;
			}
		}
		/// <summary>
		/// The empty override means no intensity update runs for this panel.
		/// </summary>
		protected override void UpdateIntensity()
		{
		}

		/// <summary>
		/// Slope
		/// </summary>
		public float Slope
		{
			get 
			{
				// The slope is negated in the lower half turn: 90 degrees gives -0.25 and 270
				// degrees gives +0.75, so the value jumps from about -0.5 to +0.5 at 180 degrees.
				float val = this.DialAngle1 / 360;
				if (this.DialAngle1 < 180)
				{
					return -val;
				}
				else
				{
					return val;
				}
			}
		}
		/// <summary>
		/// Release
		/// </summary>
		public float Release
		{
			// Release, attack and threshold are each the plain 0 to 1 fraction of a full turn.
			get { return this.DialAngle2 / 360; }
		}
		/// <summary>
		/// Attack
		/// </summary>
		public float Attack
		{
			get { return this.DialAngle3 / 360; }
		}
		/// <summary>
		/// Threshhold
		/// </summary>
		public float Threshhold
		{
			get { return this.DialAngle4 / 360; }
		}

		public float Param1
		{
			get
			{
				this.ParamLabel1Content = this.GetParam1Readout();
				return this.Slope;
			}
		}

		public float Param2
		{
			get 
			{
				this.ParamLabel2Content = GetParam2Readout();
				return this.Release;
			}
		}

		public float Param3
		{
			get
			{
				this.ParamLabel3Content = this.GetParam3Readout();
				return this.Attack;
			}
		}

		public float Param4
		{
			get 
			{
				this.ParamLabel4Content = this.GetParam4Readout();
				return this.Threshhold;
			}
		}

		public string ParamName1 { get { return "Slope"; } }
		public string ParamName2 { get { return "Release"; } }
		public string ParamName3 { get { return "Attack"; } }
		public string ParamName4 { get { return "Threshhold"; } }

		public string GetParam1Readout()
		{
			string sign;
			// Zero counts as positive, and the magnitude is formatted on its own so only one sign
			// character appears.
			if (Slope >= 0)
			{
				sign = "+";
			}
			else
			{
				sign = "-";
			}
			return sign + Math.Round(Math.Abs(this.Slope), 2).ToString();
		}

		public string GetParam2Readout()
		{
			// Shows the fraction rounded to two places followed by a percent sign, so a half turn
			// reads 0.5%.
			return Math.Round(this.Release, 2).ToString() + "%";
		}

		public string GetParam3Readout()
		{
			return Math.Round(this.Attack, 2).ToString() + "%";
		}

		public string GetParam4Readout()
		{
			return Math.Round(this.Threshhold, 2).ToString() + "%";
		}

		public LimiterEffect limiter { get; set; }


	}
}

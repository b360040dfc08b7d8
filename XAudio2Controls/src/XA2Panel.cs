/*
 * Base class for panels that map an on/off checkbox and up to four radial dials onto an audio
 * parameter of a submix voice. Each dial's angle is copied into a DialAngle dependency property,
 * whose change callback calls UpdateParameters only while the parameter is enabled, a submix voice
 * is set and that dial exists. The checkbox handler calls EnableParameter or DisableParameter
 * depending on ParameterEnabled, stores the result as the new state and then calls
 * CheckboxCollateral. Subclasses override these virtual methods to do the actual work.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using SharpDX.XAudio2;
using SynergyControls;

namespace XAudio2Controls
{
     public abstract class XA2Panel : CustomControlBase
    {
        #region Properties

        /// <summary>
        /// Starts false, so the first checkbox event goes to EnableParameter.
        /// </summary>
        internal bool ParameterEnabled { get; set; }
        /// <summary>
        /// Each dial callback checks this for null before calling UpdateParameters.
        /// </summary>
        internal SubmixVoice Submixer { get; set; }
        /// <summary>
        /// Looked up by name on each access; null when the template lacks the part.
        /// </summary>
        internal CheckBox OnOffCheckbox { get { return ResourceRoot.FindName("PART_OnOffCheckbox") as CheckBox; } }

        internal RadialControl RadialDial1 { get { return ResourceRoot.FindName("PART_RadialDial1") as RadialControl; } }
        internal RadialControl RadialDial2 { get { return ResourceRoot.FindName("PART_RadialDial2") as RadialControl; } }
        internal RadialControl RadialDial3 { get { return ResourceRoot.FindName("PART_RadialDial3") as RadialControl; } }
        internal RadialControl RadialDial4 { get { return ResourceRoot.FindName("PART_RadialDial4") as RadialControl; } }

        //--[GENERIC] Property for DialAngle1 --------------------------------------------------------
        public static readonly DependencyProperty DialAngle1Property = DependencyProperty.Register(
          "DialAngle1",
          typeof(float),
          typeof(XA2Panel),
          new PropertyMetadata(new PropertyChangedCallback(DialAngle1Changed)));

        /// <summary>
        /// Dial changes made while the parameter is off are stored in DialAngle1 but are not passed
        /// to UpdateParameters.
        /// </summary>
        private static void DialAngle1Changed(DependencyObject dependency,
                                          DependencyPropertyChangedEventArgs args)
        {
            XA2Panel panel = dependency as XA2Panel;
            if (panel != null)
            {
                if (panel.ParameterEnabled)
                {
                    if (panel.Submixer != null && panel.RadialDial1 != null)
                    {
                        panel.UpdateParameters();
                    }
                }
            }
        }

        /// <summary>
        /// The four DialAngle properties have protected setters, so outside code can only read
        /// them, while the dial handlers and subclasses write them.
        /// </summary>
        [Category("Common")]
        public float DialAngle4
        {
            get
            {
                return (float)GetValue(DialAngle4Property);
            }
            protected set
            {
                SetValue(DialAngle4Property, value);
            }
        }

        [Category("Common")]
        public float DialAngle3
        {
            get
            {
                return (float)GetValue(DialAngle3Property);
            }
            protected set
            {
                SetValue(DialAngle3Property, value);
            }
        }

        //--[GENERIC] Property for DialAngle2 ---------------------------------------------------------
        public static readonly DependencyProperty DialAngle2Property = DependencyProperty.Register(
          "DialAngle2",
          typeof(float),
          typeof(XA2Panel),
          new PropertyMetadata(new PropertyChangedCallback(DialAngle2Changed)));

        private static void DialAngle2Changed(DependencyObject dependency,
                                          DependencyPropertyChangedEventArgs args)
        {
            XA2Panel panel = dependency as XA2Panel;
            if (panel != null)
            {
                if (panel.ParameterEnabled)
                {
                    if (panel.Submixer != null && panel.RadialDial2 != null)
                    {
                        panel.UpdateParameters();
                    }
                }
            }
        }


        

        [Category("Common")]
        public float DialAngle2
        {
            get
            {
                return (float)GetValue(DialAngle2Property);
            }
            protected set
            {
                SetValue(DialAngle2Property, value);
            }
        }

         /* Property for DialAngle3  */

        public static readonly DependencyProperty DialAngle3Property = DependencyProperty.Register(
          "DialAngle3",
          typeof(float),
          typeof(XA2Panel),
          new PropertyMetadata(new PropertyChangedCallback(DialAngle3Changed)));

        private static void DialAngle3Changed(DependencyObject dependency,
                                          DependencyPropertyChangedEventArgs args)
        {
            XA2Panel panel = dependency as XA2Panel;
            if (panel != null)
            {
                if (panel.ParameterEnabled)
                {
                    if (panel.Submixer != null && panel.RadialDial3 != null)
                    {
                        panel.UpdateParameters();
                    }
                }
            }
        }

        /* Property for DialAngle4  */

        public static readonly DependencyProperty DialAngle4Property = DependencyProperty.Register(
          "DialAngle4",
          typeof(float),
          typeof(XA2Panel),
          new PropertyMetadata(new PropertyChangedCallback(DialAngle4Changed)));

        private static void DialAngle4Changed(DependencyObject dependency,
                                          DependencyPropertyChangedEventArgs args)
        {
            XA2Panel panel = dependency as XA2Panel;
            if (panel != null)
            {
                if (panel.ParameterEnabled)
                {
                    if (panel.Submixer != null && panel.RadialDial4 != null)
                    {
                        panel.UpdateParameters();
                    }
                }
            }
        }



        [Category("Common")]
        public float DialAngle1
        {
            get
            {
                return (float)GetValue(DialAngle1Property);
            }
            protected set
            {
                SetValue(DialAngle1Property, value);
            }
        }
        #endregion

        #region Generic override methods

        /// <summary>
        /// Hook for subclasses to push the current dial angles to the effect or voice; all four
        /// dials share it.
        /// </summary>
        protected virtual void UpdateParameters() { }

        /// <summary>
        /// The result becomes ParameterEnabled: true when a submix voice is present, otherwise the
        /// panel stays off.
        /// </summary>
        protected virtual Boolean EnableParameter()
        {
            if (Submixer != null)
            {
               return true;
            }
            return false;
        }

        /// <summary>
        /// The result becomes ParameterEnabled, so false means switched off. The handler calls this
        /// only while ParameterEnabled is true, so without a voice it returns true and the state
        /// stays on.
        /// </summary>
        protected virtual Boolean DisableParameter()
        {
            if (Submixer != null && ParameterEnabled)
            {
               return false;
            }
            return true;
        }

        /// <summary>
        /// Hook run after every toggle, so subclasses can bring other controls in line with the new
        /// state.
        /// </summary>
        protected virtual void CheckboxCollateral() { }

        #endregion

        #region Delegates
        /// <summary>
        /// WPF skips the DialAngle4 callback when the value narrowed to float equals the stored
        /// one, so angle changes lost in the cast trigger no update.
        /// </summary>
        internal void RadialDial4_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           DialAngle4 = (float)RadialDial4.Angle;
        }

        internal void RadialDial3_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DialAngle3 = (float)RadialDial3.Angle;
        }

        internal void RadialDial2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           DialAngle2 = (float)RadialDial2.Angle;
        }

        internal void RadialDial1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
             DialAngle1 = (float)RadialDial1.Angle;
        }

        /// <summary>
        /// Handles both Checked and Unchecked as wired by EffectsPanel, and flips ParameterEnabled
        /// rather than reading IsChecked. If enabling fails, the checkbox can show checked while
        /// the parameter is off, and the next click tries enabling again.
        /// </summary>
        internal void OnOffCheckbox_Checked(object sender, RoutedEventArgs e)
        {

            Boolean paramEnabled = ParameterEnabled;

            //catches the first click
            if (paramEnabled == false) ParameterEnabled = EnableParameter();
            else
              {
                //If the parameter is enabled
                if (paramEnabled == true) ParameterEnabled = DisableParameter();
              }

            CheckboxCollateral();
        }
        #endregion
    }//end class

}//end namespace

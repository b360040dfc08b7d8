/*
 * Implements a WPF templated dial that the user turns by dragging it with the left mouse button. A
 * press on the template's PART_Dial element captures the mouse and hooks
 * CompositionTarget.Rendering. Each mouse move turns the pointer position into an angle, which can
 * be rounded to multiples of SnapAngle and clamped between two limit angles, and sets a target
 * angle. Each rendered frame then moves Angle toward that target, either with a damped spring or
 * in one step. Every Angle change rotates the dial and refreshes the SnapValue label, and release
 * or lost capture sends the dial to its snapped angle before the frame handler is unhooked. The
 * handlers share State, SnapTheta, DesiredTheta and PreviousThetaDelta, and OnApplyTemplate must
 * run before any press because it finds the dial and attaches the press handler.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Diagnostics;
using SynergyLib.SMath;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SynergyControls
{
    public class RadialControl : Control, INotifyPropertyChanged
    {
        #region overproperty stuffs
        // watch prop name for errors

        private const double offlimits = 0.001f;

        /// <summary>
        /// Spring velocity in degrees per second; BeginAnimation resets it and the frame handler
        /// integrates it each frame.
        /// </summary>
        private double AngularVelocity;

        /// <summary>
        /// Stopwatch reading at the previous frame, so each frame's step is the time since the last
        /// one.
        /// </summary>
        private TimeSpan PrevTime;

        /// <summary>
        /// Both colour properties share ColorPropertyChanged as their change callback.
        /// </summary>
        public static readonly DependencyProperty GradientLightColorProperty = DependencyProperty.Register("GradientLightColor", typeof(Color), typeof(RadialControl), new PropertyMetadata(new PropertyChangedCallback(ColorPropertyChanged)));

        public static readonly DependencyProperty GradientDarkColorProperty = DependencyProperty.Register("GradientDarkColor", typeof(Color), typeof(RadialControl), new PropertyMetadata(new PropertyChangedCallback(ColorPropertyChanged)));

        /// <summary>
        /// Labels, one per snap step counted from CounterClockwiseMostAngle; SnapValueFromSnapAngle
        /// picks the one whose step lands on SnapTheta.
        /// </summary>
        private StringCollection SnapValues = new StringCollection();
        /// <summary>
        /// Mode that both OnMouseMove and the frame handler read; the control starts at rest.
        /// </summary>
        private RotationState State = RotationState.SnappedToSnapAngle;
        private bool isLoaded { get; set; }
        private bool isAnimating { get; set; }
        /// <summary>
        /// Template part found in OnApplyTemplate; ThetaChanged rewrites its RenderTransform on
        /// each Angle change and skips that while it is null.
        /// </summary>
        public FrameworkElement Dial = null;

        public RadialGradientBrush rgb = null;
        public FrameworkElement _foreground = null;
        /// <summary>
        /// Angle the dial rests at once the drag settles, kept in [0, 360) by AddDeltaToTheta and
        /// moved by the change in pointer angle on each mouse move.
        /// </summary>
        private double SnapTheta = 0;
        /// <summary>
        /// Target that the frame handler drives Angle toward.
        /// </summary>
        private double DesiredTheta = 0;
        /// <summary>
        /// Delta from the rounded pointer angle to SnapTheta as it stood at the previous mouse
        /// event, so each move applies only the change since then.
        /// </summary>
        private double PreviousThetaDelta = 0;
        /// <summary>
        /// Pointer angle rounded to the nearest SnapAngle step, or the raw angle when snapping is
        /// off.
        /// </summary>
        private double PointerSnapTheta = 0;
        /// <summary>
        /// Replaced by BeginAnimation and set to null when a press arrives or an animation settles.
        /// </summary>
        Stopwatch stopwatch = new Stopwatch();
        private SolidColorBrush _gradientLightBrush;
        private SolidColorBrush _gradientDarkBrush;
        private RotationDirection _direction;

        private enum RotationDirection
        {
            Null,
            Clockwise,
            CounterClockwise
        }

        /// <summary>
        /// In the three Animating states the frame handler runs the spring. In the Snapped states
        /// Angle simply follows DesiredTheta. MouseUpAnimatingToSnapAngle also unhooks the frame
        /// handler once it settles.
        /// </summary>
        private enum RotationState
        {
            AnimatingToSnapAngle,
            AnimatingToPointer,
            SnappedToSnapAngle,
            SnappedToPointer,
            MouseUpAnimatingToSnapAngle
        }

        /// <summary>
        /// Rebuilds the cached solid brushes. The dial gradient is rebuilt only after the Loaded
        /// handler has set isLoaded.
        /// </summary>
        private static void ColorPropertyChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            RadialControl control = dependency as RadialControl;
            // initialize brushes
            control.GradientColorChanged();

            if (control != null)
                // set dial brushes
                if (control.isLoaded)
                {
                    control.SetDialGradient();
                }
        }

        public Color GradientLightColor
        {
            get { return (Color)GetValue(GradientLightColorProperty); }
            set { SetValue(GradientLightColorProperty, value); }
        }

        public Color GradientDarkColor
        {
            get { return (Color)GetValue(GradientDarkColorProperty); }
            set { SetValue(GradientDarkColorProperty, value); }
        }

        /// <summary>
        /// Every write passes through CoerceTheta, which returns the value unchanged but updates
        /// SnapValue as a side effect, and ThetaChanged then rotates the dial.
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RadialControl),
                                                                                new FrameworkPropertyMetadata(0.0,
                                                                                    new PropertyChangedCallback(ThetaChanged),
                                                                                    new CoerceValueCallback(CoerceTheta)));
        [Category("Common")]
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            // Writes through this wrapper also raise PropertyChanged; SetValue calls made directly
            // on AngleProperty do not.
            set { SetValue(AngleProperty, value);
                NotifyPropertyChanged("Angle");
            }
        }

        private static object CoerceTheta(DependencyObject o, object value)
        {
            RadialControl control = o as RadialControl;
            if (control != null)
            {
                double newTheta = (double)value;
                // SnapValue is refreshed during coercion, which also runs when the value is
                // unchanged and ThetaChanged does not fire.
                control.SnapValue = control.SnapValueFromSnapAngle(newTheta);
                return newTheta;
            }
            return null;
        }

        private static void ThetaChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {

            RadialControl control = o as RadialControl;

            if (control != null)
            {
                // The transform rotates about (0, 0) of its own frame, and the (0.5, 0.5)
                // RenderTransformOrigin set in OnApplyTemplate places that point at the dial's
                // centre.
                if (control.Dial != null)
                     control.Dial.RenderTransform = new RotateTransform(((double)e.NewValue), 0, 0);
            }
        }

        /// <summary>
        /// Limits take effect only when RotationIsConstrained is true; AddDeltaToTheta normalises
        /// them into [0, 360), so the default -160 is used as 200.
        /// </summary>
        public static readonly DependencyProperty ClockwiseMostAngleProperty = DependencyProperty.Register("ClockwiseMostAngle", typeof(double), typeof(RadialControl), new FrameworkPropertyMetadata((double)160));
        [Category("Common")]
        public double ClockwiseMostAngle
        {
            get { return (double)GetValue(ClockwiseMostAngleProperty); }
            set { SetValue(ClockwiseMostAngleProperty, value); }
        }

        public static readonly DependencyProperty CounterClockwiseMostAngleProperty = DependencyProperty.Register("CounterClockwiseMostAngle", typeof(double), typeof(RadialControl), new FrameworkPropertyMetadata((double)-160));
        [Category("Common")]
        public double CounterClockwiseMostAngle
        {
            get { return (double)GetValue(CounterClockwiseMostAngleProperty); }
            set { SetValue(CounterClockwiseMostAngleProperty, value); }
        }

        /// <summary>
        /// When true, the dial near a snap step leans slightly toward the pointer, and away from a
        /// step the pointer's remainder is added to the target.
        /// </summary>
        public static readonly DependencyProperty CursorAttractsNearestSnapProperty = DependencyProperty.Register("CursorAttractsNearestSnap", typeof(bool), typeof(RadialControl), new FrameworkPropertyMetadata(false));

        public bool CursorAttractsNearestSnap
        {
            get { return (bool)GetValue(CursorAttractsNearestSnapProperty); }
            set { SetValue(CursorAttractsNearestSnapProperty, value); }
        }

        /// <summary>
        /// When false, or when SnapToSnapAngle is false, each frame sets Angle straight to
        /// DesiredTheta without the spring.
        /// </summary>
        public static readonly DependencyProperty RotationIsAnimatedProperty = DependencyProperty.Register("RotationIsAnimated", typeof(bool), typeof(RadialControl), new FrameworkPropertyMetadata(true));
        [Category("Common")]
        public bool RotationIsAnimated
        {
            get { return (bool)GetValue(RotationIsAnimatedProperty); }
            set { SetValue(RotationIsAnimatedProperty, value); }
        }

        public static readonly DependencyProperty RotationIsConstrainedProperty = DependencyProperty.Register("RotationIsConstrained", typeof(bool), typeof(RadialControl), new FrameworkPropertyMetadata(false));
        [Category("Common")]
        public bool RotationIsConstrained
        {
            get { return (bool)GetValue(RotationIsConstrainedProperty); }
            set { SetValue(RotationIsConstrainedProperty, value); }
        }

        /// <summary>
        /// Step size in degrees; with 30, a pointer at 44 rounds to 30 and a pointer at 46 rounds
        /// to 60.
        /// </summary>
        public static readonly DependencyProperty SnapAngleProperty = DependencyProperty.Register("SnapAngle", typeof(double), typeof(RadialControl), new FrameworkPropertyMetadata((double)30));
        [Category("Common")]
        public double SnapAngle
        {
            get { return (double)GetValue(SnapAngleProperty); }
            set { SetValue(SnapAngleProperty, value); }
        }

        /// <summary>
        /// Damping term of the frame handler's acceleration: -SnapSpringStrength * delta -
        /// SnapSpringDampening * velocity.
        /// </summary>
        public static readonly DependencyProperty SnapSpringDampeningProperty = DependencyProperty.Register("SnapSpringDampening", typeof(double), typeof(RadialControl), new FrameworkPropertyMetadata((double)17.0));
        [Category("Common")]
        public double SnapSpringDampening
        {
            get { return (double)GetValue(SnapSpringDampeningProperty); }
            set { SetValue(SnapSpringDampeningProperty, value); }
        }

        /// <summary>
        /// Stiffness term of the same acceleration; larger values pull the dial toward its target
        /// faster.
        /// </summary>
        public static readonly DependencyProperty SnapSpringStrengthProperty = DependencyProperty.Register("SnapSpringStrength", typeof(double), typeof(RadialControl), new FrameworkPropertyMetadata((double)1000));
        [Category("Common")]
        public double SnapSpringStrength
        {
            get { return (double)GetValue(SnapSpringStrengthProperty); }
            set { SetValue(SnapSpringStrengthProperty, value); }
        }

        public static readonly DependencyProperty SnapToSnapAngleProperty = DependencyProperty.Register("SnapToSnapAngle", typeof(bool), typeof(RadialControl), new FrameworkPropertyMetadata(true));
        [Category("Common")]
        public bool SnapToSnapAngle
        {
            get { return (bool)GetValue(SnapToSnapAngleProperty); }
            set { SetValue(SnapToSnapAngleProperty, value); }
        }

        /// <summary>
        /// Degrees within which an angle counts as sitting on SnapTheta, and within which a label's
        /// step counts as matching it.
        /// </summary>
        public static readonly DependencyProperty SnapToValueToleranceProperty = DependencyProperty.Register("SnapToValueTolerance", typeof(double), typeof(RadialControl), new FrameworkPropertyMetadata((double)2));
        [Category("Common")]
        public double SnapToValueTolerance
        {
            get { return (double)GetValue(SnapToValueToleranceProperty); }
            set { SetValue(SnapToValueToleranceProperty, value); }
        }

        /// <summary>
        /// Written from CoerceTheta; it holds an empty string when no label matches.
        /// </summary>
        public static readonly DependencyProperty SnapValueProperty = DependencyProperty.Register("SnapValue", typeof(string), typeof(RadialControl), new FrameworkPropertyMetadata(string.Empty));

        [Category("Common")]
        public string SnapValue
        {
            get { return (string)GetValue(SnapValueProperty); }
            set { SetValue(SnapValueProperty, value); }
        }

        /// <summary>
        /// Exposes the label collection itself; assigning a new collection changes what the next
        /// lookup searches.
        /// </summary>
        public StringCollection SnapValuesProperty
        {
            get { return SnapValues; }
            set { SnapValues = value; }
        }

        private RotationDirection Direction
        {
            get { return this._direction; }
            set { this._direction = value; }
        }

        /// <summary>
        /// Looks up the template's LayoutRoot on each access; this gives null if the template has
        /// no such element.
        /// </summary>
        protected FrameworkElement ResourceRoot
        {
            get
            {
                return (GetTemplateChild("LayoutRoot") as FrameworkElement);
            }
        }

        /// <summary>
        /// Points the default style key at this type so that the theme style for RadialControl
        /// supplies its template.
        /// </summary>
        static RadialControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadialControl), new FrameworkPropertyMetadata(typeof(RadialControl)));
        }

        public RadialControl()
        {
        }

        /// <summary>
        /// Finds the dial, paints its gradient, centres its rotation origin and hooks the press
        /// handler. It then seeds SnapTheta and DesiredTheta from the current Angle, so the first
        /// frame does not move the dial away from it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Loaded += new RoutedEventHandler(RadialControl_Loaded);

            // supply dynamic content
            Dial = ResourceRoot.FindName("PART_Dial") as FrameworkElement;


            SetDialGradient();
            
            Dial.RenderTransformOrigin = new Point(.5, .5);
            Dial.MouseLeftButtonDown += new MouseButtonEventHandler(Dial_MouseLeftButtonDown);
            this.SnapTheta = this.DesiredTheta = this.Angle;
            // Called directly so that SnapValue matches the starting angle now that SnapTheta has
            // been set.
            CoerceTheta(this, this.Angle);
            if (Dial != null)
                Dial.RenderTransform = new RotateTransform(Angle, 0, 0);

        }

        /// <summary>
        /// Acts only when this control holds capture, which the press handler takes. The target is
        /// SnapTheta, the angle the last mouse move left it at. The animation begins before capture
        /// is released so that OnLostMouseCapture already sees the mouse-up state.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (this.IsEnabled && this.IsMouseCaptured)
            {
                BeginAnimation(this.SnapTheta, RotationState.MouseUpAnimatingToSnapAngle);
                this.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// A drag whose capture is lost, for example when the window loses focus, ends as a
        /// mouse-up does. The release above also lands here, after its animation has begun.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);

            // This check keeps a running mouse-up animation from being restarted with a fresh
            // stopwatch and velocity.
            if (this.State != RotationState.MouseUpAnimatingToSnapAngle)
            {
                BeginAnimation(this.SnapTheta, RotationState.MouseUpAnimatingToSnapAngle);
            }
        }

        /// <summary>
        /// Turns each captured mouse move into a new target. Within a third of a step of a snap
        /// point, the dial is held at or pulled toward that step. Beyond it, the dial follows the
        /// pointer's movement.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.IsEnabled && this.IsMouseCaptured)
            {
                // SnapTheta from before this move; it becomes the base for the new target.
                double storeOriginalTheta = SnapTheta;

                double desiredTheta = this.CalculatePointerThetaInDegrees(e.GetPosition(this));
                // Rounds to the nearest step and keeps the signed remainder: with SnapAngle 30 a
                // pointer at 50 gives step 60 and remainder -10, and a pointer at 350 rounds up to
                // 360, which wraps to 0.
                this.PointerSnapTheta = desiredTheta - desiredTheta % this.SnapAngle;
                double remainder = desiredTheta % this.SnapAngle;
                if (desiredTheta % this.SnapAngle > this.SnapAngle / 2)
                {
                    this.PointerSnapTheta = this.PointerSnapTheta + this.SnapAngle == 360.0 ? 0.0 : this.PointerSnapTheta + this.SnapAngle;
                    remainder -= this.SnapAngle;
                }
                if (!this.SnapToSnapAngle)
                    this.PointerSnapTheta = desiredTheta;

                // Only the change in this delta since the previous event moves SnapTheta, so the
                // dial turns by as much as the pointer did and keeps the offset from where it was
                // grabbed.
                double newThetaDeltaN = Trig.CalculateDelta(this.PointerSnapTheta, this.SnapTheta);
                double thetaDeltaChange = newThetaDeltaN - this.PreviousThetaDelta;

                // this is the NEW theta after the changes.
                this.SnapTheta = this.AddDeltaToTheta(this.SnapTheta, thetaDeltaChange);

                // With SnapAngle 30 this zone is |remainder| < 10. A dial that was following the
                // pointer animates back to the pre-move SnapTheta; with attraction on, the lean is
                // log10(|remainder| + 1) degrees, so a remainder of 9 gives 1.
                if (this.SnapToSnapAngle && System.Math.Abs(remainder) < this.SnapAngle / 3.0)
                {
                    if (this.State == RotationState.SnappedToPointer || this.State == RotationState.AnimatingToPointer)
                    {
                        this.BeginAnimation(storeOriginalTheta, RotationState.AnimatingToSnapAngle);
                    }
                    else if (this.CursorAttractsNearestSnap && this.State != RotationState.AnimatingToSnapAngle)
                    {
                        this.DesiredTheta = storeOriginalTheta + System.Math.Log10(System.Math.Abs(remainder) + 1.0)*System.Math.Sign(remainder);
                    }
                }
                else
                {
                    // PointerSnapTheta plus remainder equals the raw pointer angle, so adding
                    // remainder here makes the target track the unrounded pointer when both
                    // attraction and snapping are on.
                    storeOriginalTheta = AddDeltaToTheta(storeOriginalTheta, thetaDeltaChange + (!this.CursorAttractsNearestSnap || !this.SnapToSnapAngle ? 0.0 : remainder));
                    if (this.State == RotationState.SnappedToSnapAngle || this.State == RotationState.AnimatingToSnapAngle)
                    {
                        this.BeginAnimation(storeOriginalTheta, RotationState.AnimatingToPointer);
                    }
                    else
                    {
                        this.DesiredTheta = storeOriginalTheta;
                    }
                }

                // Records which side of the pre-move angle the target lies on; an equal target
                // leaves Direction as it was.
                if (this.DesiredTheta > storeOriginalTheta && this.Direction != RotationDirection.Clockwise)
                {
                    this.Direction = RotationDirection.Clockwise;
                }
                if (this.DesiredTheta < storeOriginalTheta && this.Direction != RotationDirection.CounterClockwise)
                {
                    this.Direction = RotationDirection.CounterClockwise;
                }

                // Measured against the updated SnapTheta, so the next move's change starts from
                // here.
                this.PreviousThetaDelta = Trig.CalculateDelta(this.PointerSnapTheta, this.SnapTheta);
            }
        }

        /// <summary>
        /// Builds a new two-stop brush on each call, with the light colour at the centre and the
        /// dark colour at the rim, and fills the template's DIAL ellipse with it.
        /// </summary>
        private void SetDialGradient()
        {
            RadialGradientBrush = new RadialGradientBrush();
            RadialGradientBrush.GradientStops = (new GradientStopCollection()
            {
                new GradientStop(GradientLightColor, 0.0),
                new GradientStop(GradientDarkColor, 1.0),
            });

            (GetTemplateChild("DIAL") as Ellipse).Fill = RadialGradientBrush;
        }

        private RadialGradientBrush RadialGradientBrush
        {
            get { return rgb; }
            set { rgb = value; }
        }

        /// <summary>
        /// Replaces a cached brush only when it is missing or its colour differs from the property,
        /// and freezes each new brush.
        /// </summary>
        private void GradientColorChanged()
        {
            // IMPORTANT!!! brushes must be INITIALIZED every time first!

            if (_gradientLightBrush == null || (_gradientLightBrush != null && (_gradientLightBrush.Color != GradientLightColor)))
            {
                _gradientLightBrush = new SolidColorBrush(GradientLightColor);
                Freeze(_gradientLightBrush);
            }
            if (_gradientDarkBrush == null || (_gradientDarkBrush != null && (_gradientDarkBrush.Color != GradientDarkColor)))
            {
                _gradientDarkBrush = new SolidColorBrush(GradientDarkColor);
                Freeze(_gradientDarkBrush);
            }

        }

        private void Freeze(Brush brush)
        {
            brush.Freeze();
        }

        private void DeterminePositiveOrNegativeChange(double oldValue, double newValue)
        {
        }

        /// <summary>
        /// Wraps the sum into [0, 360): 350 + 20 gives 10, and 10 - 30 gives -20, which % leaves at
        /// -20 and the loop raises to 340.
        /// </summary>
        private double AddDeltaToTheta(double theta, double delta)
        {
            double newTheta = theta + delta;
            newTheta = newTheta % 360.0;

            while (newTheta < 0)
            {
                newTheta += 360;
            }

            if (this.RotationIsConstrained)
            {
                double counterClockMost = this.CounterClockwiseMostAngle % 360.0;
                while (counterClockMost < 0) { counterClockMost += 360.0; }
                double clockMost = this.ClockwiseMostAngle % 360.0;
                while (clockMost < 0) { clockMost += 360.0; }

                // The test has one form for each sign of the delta from the counter-clockwise
                // limit to the clockwise one. When newTheta falls outside the allowed arc, it is
                // replaced by whichever limit has the smaller absolute delta from it.
                if ((Trig.CalculateDelta(counterClockMost, clockMost) < 0) && (Trig.CalculateDelta(newTheta, counterClockMost) < 0 || Trig.CalculateDelta(newTheta, clockMost) > 0)
                    || ((Trig.CalculateDelta(counterClockMost, clockMost) > 0) && ((Trig.CalculateDelta(newTheta, counterClockMost) < 0) && Trig.CalculateDelta(newTheta, clockMost) > 0)))
                {
                    if (Math.Abs(Trig.CalculateDelta(newTheta, counterClockMost)) < Math.Abs(Trig.CalculateDelta(newTheta, clockMost)))
                        newTheta = counterClockMost;
                    else
                        newTheta = clockMost;
                }
            }

            return newTheta;

        }

        /// <summary>
        /// Sets the target and state and restarts timing from zero. It does not hook Rendering,
        /// which the press handler has already done.
        /// </summary>
        private void BeginAnimation(double desiredTheta, RotationState rotationState)
        {
            this.DesiredTheta = desiredTheta;
            this.State = rotationState;
            this.PrevTime = TimeSpan.Zero;
            this.AngularVelocity = 0.1f; // initial angular velocity

            stopwatch = new Stopwatch();
            stopwatch.Start();

            isAnimating = true;
        }

        /// <summary>
        /// Sets the target and state and drops the stopwatch without starting a new one.
        /// </summary>
        private void StopAnimation(double desiredTheta, RotationState rotationState)
        {
            DesiredTheta = desiredTheta;
            State = rotationState;
            stopwatch = null;
            isAnimating = false;
        }

        /// <summary>
        /// Measures from the control's centre with y pointing up, so the angle from atan(x / y) is
        /// 0 at the top and grows clockwise: right gives 90, left gives -90 and then 270, and
        /// straight down gives 180.
        /// </summary>
        private double CalculatePointerThetaInDegrees(Point pt)
        {
            double x = pt.X - this.ActualWidth / 2.0;
            double y = this.ActualHeight / 2.0 - pt.Y;
            
            // ok any offlimits to the 0... these cause rollovers.
            if (Math.Abs(x) < offlimits)
                x = offlimits * (Math.Sign(x) == 0 ? 1 : Math.Sign(x));
            if (Math.Abs(y) < offlimits)
                y = offlimits * (Math.Sign(y) == 0 ? 1 : Math.Sign(y));
            double radians = Math.Atan(x / y);
            // Atan only covers -90 to 90, so points below the centre get a half turn added.
            if (y < 0.0)
                radians += Math.PI;
            var degrees = radians * 180.0 / Math.PI;
            if (degrees < 0)
                degrees += 360;
            return degrees;
        }

        /// <summary>
        /// Searches only when newTheta is within tolerance of SnapTheta. It walks the labels from
        /// CounterClockwiseMostAngle, stepping by SnapAngle through AddDeltaToTheta, and returns
        /// the first label whose angle is within tolerance of SnapTheta. With -160 and 30 the
        /// labels sit at -160, 230, 260 and onward, so a SnapTheta of 260 returns the third label.
        /// </summary>
        private string SnapValueFromSnapAngle(double newTheta)
        {
            if (Math.Abs(Trig.CalculateDelta(newTheta, this.SnapTheta)) < this.SnapToValueTolerance)
            {
                double angle = this.CounterClockwiseMostAngle;
                foreach (string str in this.SnapValues.Cast<string>())
                {
                    if (Math.Abs(Trig.CalculateDelta(angle, this.SnapTheta)) < this.SnapToValueTolerance)
                        return str;
                    angle = this.AddDeltaToTheta(angle, this.SnapAngle);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Ends any running animation at its target, makes that target the new SnapTheta, and seeds
        /// PreviousThetaDelta from the rounded pointer angle so that the first move adds only
        /// motion made after the press.
        /// </summary>
        private void Dial_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsEnabled)
            {
                this.Angle = this.DesiredTheta;
                // Removing the handler first leaves exactly one subscription when a press arrives
                // while a mouse-up animation is still hooked.
                System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_OnRendering);
                this.State = RotationState.SnappedToSnapAngle;
                this.stopwatch = null;

                this.SnapTheta = this.Angle;
                double thetaRaw = this.CalculatePointerThetaInDegrees(e.GetPosition(this));
                double localSnapTheta = thetaRaw - thetaRaw % this.SnapAngle;
                if (thetaRaw % this.SnapAngle > this.SnapAngle / 2.0)
                {
                    localSnapTheta = localSnapTheta + this.SnapAngle == 360.0 ? 0.0 : localSnapTheta + this.SnapAngle;
                }
                if (!this.SnapToSnapAngle)
                    localSnapTheta = thetaRaw;

                this.PreviousThetaDelta = Trig.CalculateDelta(localSnapTheta, this.SnapTheta);

                this.CaptureMouse();
                // The handler stays hooked through the whole drag and is removed only once the
                // mouse-up target is reached.
                System.Windows.Media.CompositionTarget.Rendering += new EventHandler(this.CompositionTarget_OnRendering);

            }
        }

        /// <summary>
        /// Runs once per rendered frame while hooked. In the animating states it advances a damped
        /// spring on the angular gap to DesiredTheta; otherwise Angle jumps to DesiredTheta.
        /// </summary>
        private void CompositionTarget_OnRendering(object sender, EventArgs e)
        {
            if (this.RotationIsAnimated && this.SnapToSnapAngle && (this.State == RotationState.AnimatingToSnapAngle || this.State == RotationState.AnimatingToPointer || this.State == RotationState.MouseUpAnimatingToSnapAngle))
            {
                double angleDeltaFromDesired = Trig.CalculateDelta(this.Angle, this.DesiredTheta);

                TimeSpan elapsedTime = stopwatch.Elapsed;

                var t = (elapsedTime - PrevTime).TotalSeconds;

                // A step that goes back in time is skipped and PrevTime is left unchanged.
                if (t < 0) return;

                PrevTime = elapsedTime;
                var acceleration = (-SnapSpringStrength * (angleDeltaFromDesired)) - (SnapSpringDampening * AngularVelocity);
                AngularVelocity += (acceleration * t);
                // Position uses the updated velocity plus half the acceleration times t squared.
                Angle += AngularVelocity * t + (0.5f * acceleration * (t * t));
                // The spring counts as settled below 0.01 degrees per second, and Angle is then
                // set exactly to the target.
                if (Math.Abs(AngularVelocity) < 0.01f)
                {
                    Angle = DesiredTheta;
                    if (this.State == RotationState.MouseUpAnimatingToSnapAngle)
                    {
                        // Only the mouse-up animation unhooks the handler; during a drag it stays
                        // hooked to serve the moves that follow.
                        System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_OnRendering);
                    }
                    this.State = RotationState.SnappedToSnapAngle;
                    this.stopwatch = null;
                }
                
            }
            else
            {
                Angle = DesiredTheta;
                // With no spring the mouse-up target is reached at once, so the handler goes now.
                if (this.State == RotationState.MouseUpAnimatingToSnapAngle)
                {
                    System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_OnRendering);
                    this.State = RotationState.SnappedToSnapAngle;
                }
            }
        }

        /// <summary>
        /// Setting isLoaded lets later colour changes repaint the dial.
        /// </summary>
        private void RadialControl_Loaded(object sender, RoutedEventArgs e)
        {
            isAnimating = false;
            isLoaded = true;
            RadialGradientBrush = new RadialGradientBrush();
        }

        #endregion
        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only by the Angle setter.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}

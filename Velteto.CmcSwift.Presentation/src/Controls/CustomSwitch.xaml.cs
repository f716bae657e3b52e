/*
 * Implements a three-state toggle whose thumb sits at plus or minus ThumbSlideRange, driven by
 * touch gesture commands and by a two-way bindable IsChecked. Down clears the recorded swipe
 * coordinates, Move records the first and the latest X, and Release compares them to decide
 * between a tap, which toggles, and a swipe, which only toggles toward the swiped side. Toggling
 * goes through UpdateSwitchStateAnimated, which raises IsAnimating before flipping IsChecked so
 * the property-changed handler skips its instant snap and the timed animation moves the thumb
 * instead. IsChecked changes made outside an animation snap ThumbPosition and the visual state at
 * once.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Waf.Applications;
using System.Windows.Input;

using Velteto.CmcSwift.Presentation.GestureRecognizers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static System.Math;

namespace Velteto.CmcSwift.Presentation.Controls
{
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSwitch : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(CustomSwitch),
            defaultValue: string.Empty);

        /// <summary>
        /// Null is the default and means no state: UpdateSwitchState leaves the thumb and visual
        /// state untouched while it stays null. Every change runs IsCheckedChanged, including the
        /// ones UpdateSwitchStateAnimated makes itself.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            propertyName: nameof(IsChecked),
            returnType: typeof(bool?),
            declaringType: typeof(CustomSwitch),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: IsCheckedChanged);

        public static readonly BindableProperty DownCommandProperty = BindableProperty.Create(
            propertyName: nameof(DownCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(CustomSwitch),
            defaultValue: null);

        public static readonly BindableProperty MovedCommandProperty = BindableProperty.Create(
            propertyName: nameof(MovedCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(CustomSwitch),
            defaultValue: null);

        public static readonly BindableProperty ReleasedCommandProperty = BindableProperty.Create(
            propertyName: nameof(ReleasedCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(CustomSwitch),
            defaultValue: null);

        /// <summary>
        /// True while a toggle runs and for 300 ms after it starts; meanwhile releases are ignored
        /// and UpdateSwitchState does nothing.
        /// </summary>
        public static readonly BindableProperty IsAnimatingProperty = BindableProperty.Create(
            propertyName: nameof(IsAnimating),
            returnType: typeof(bool),
            declaringType: typeof(CustomSwitch),
            defaultValue: false);

        public static readonly BindableProperty CustomBackgroundColorProperty = BindableProperty.Create(
            propertyName: nameof(CustomBackgroundColor),
            returnType: typeof(Color),
            declaringType: typeof(CustomSwitch),
            defaultValue: Color.Transparent);

        public static readonly BindableProperty CustomCircleColorProperty = BindableProperty.Create(
            propertyName: nameof(CustomCircleColor),
            returnType: typeof(Color),
            declaringType: typeof(CustomSwitch),
            defaultValue: Color.DeepPink);

        public static readonly BindableProperty BarColorProperty = BindableProperty.Create(
            propertyName: nameof(BarColor),
            returnType: typeof(Color),
            declaringType: typeof(CustomSwitch),
            defaultValue: Color.BlueViolet);

        public static readonly BindableProperty ThumbColorProperty = BindableProperty.Create(
            propertyName: nameof(ThumbColor),
            returnType: typeof(Color),
            declaringType: typeof(CustomSwitch),
            defaultValue: Color.BlueViolet);

        /// <summary>
        /// Horizontal offset of the thumb, snapped or animated to plus or minus ThumbSlideRange.
        /// </summary>
        public static readonly BindableProperty ThumbPositionProperty = BindableProperty.Create(
            propertyName: nameof(ThumbPosition),
            returnType: typeof(double),
            declaringType: typeof(CustomSwitch),
            defaultValue: 0d);

        /// <summary>
        /// Opacity of the press circle; UpdateSwitchStateAnimated pulses it from 0 to 1 and back to
        /// 0.
        /// </summary>
        public static readonly BindableProperty CircleOpacityProperty = BindableProperty.Create(
            propertyName: nameof(CircleOpacity),
            returnType: typeof(double),
            declaringType: typeof(CustomSwitch),
            defaultValue: 0d);

        /// <summary>
        /// Half of the thumb's travel: with the default 10 the thumb rests at 10 when checked or
        /// null and at -10 when unchecked.
        /// </summary>
        public static readonly BindableProperty ThumbSlideRangeProperty = BindableProperty.Create(
            propertyName: nameof(ThumbSlideRange),
            returnType: typeof(double),
            declaringType: typeof(CustomSwitch),
            defaultValue: 10d);

        /// <summary>
        /// X of the first move after a press; 0 means not yet captured, so a touch at exactly X 0
        /// is captured again on the next move.
        /// </summary>
        private double swipeDirectionStartX;

        /// <summary>
        /// X of the latest move; subtracting swipeDirectionStartX gives the swipe offset on
        /// release.
        /// </summary>
        private double swipeDirectionMoveX;

        public CustomSwitch()
        {
            this.InitializeComponent();

            this.DownCommand = new Command(this.DownExecute);
            this.MovedCommand = new Command(this.MovedExecute);
            this.ReleasedCommand = new AsyncDelegateCommand(this.ReleasedExecute);

            // With IsChecked at its null default this returns without changes.
            UpdateSwitchState(this);
        }

        public string Text
        {
            get => (string)this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        public Color CustomBackgroundColor
        {
            get => (Color)GetValue(CustomBackgroundColorProperty);
            set => SetValue(CustomBackgroundColorProperty, value);
        }

        public Color CustomCircleColor
        {
            get => (Color)GetValue(CustomCircleColorProperty);
            set => SetValue(CustomCircleColorProperty, value);
        }

        public Color BarColor
        {
            get => (Color)GetValue(BarColorProperty);
            set => SetValue(BarColorProperty, value);
        }

        public Color ThumbColor
        {
            get => (Color)GetValue(ThumbColorProperty);
            set => SetValue(ThumbColorProperty, value);
        }

        public double ThumbPosition
        {
            get => (double)GetValue(ThumbPositionProperty);
            set => SetValue(ThumbPositionProperty, value);
        }

        public double CircleOpacity
        {
            get => (double)GetValue(CircleOpacityProperty);
            set => SetValue(CircleOpacityProperty, value);
        }

        public double ThumbSlideRange
        {
            get => (double)GetValue(ThumbSlideRangeProperty);
            set => SetValue(ThumbSlideRangeProperty, value);
        }

        public bool? IsChecked
        {
            get => (bool?)this.GetValue(IsCheckedProperty);
            set => this.SetValue(IsCheckedProperty, value);
        }

        public bool IsAnimating
        {
            get => (bool)this.GetValue(IsAnimatingProperty);
            set => this.SetValue(IsAnimatingProperty, value);
        }

        public ICommand DownCommand
        {
            get => (ICommand)this.GetValue(DownCommandProperty);
            set => this.SetValue(DownCommandProperty, value);
        }

        public ICommand MovedCommand
        {
            get => (ICommand)this.GetValue(MovedCommandProperty);
            set => this.SetValue(MovedCommandProperty, value);
        }

        public ICommand ReleasedCommand
        {
            get => (ICommand)this.GetValue(ReleasedCommandProperty);
            set => this.SetValue(ReleasedCommandProperty, value);
        }

        private void DownExecute(object parameter)
        {
            // Zeroing both makes a press with no following move read as offset 0, which
            // ReleasedExecute treats as a tap.
            this.swipeDirectionStartX = 0;
            this.swipeDirectionMoveX = 0;
        }

        private void MovedExecute(object parameter)
        {
            if (!this.IsEnabled)
            {
                return;
            }

            // Only TouchActionEventArgs carry a location; any other parameter is ignored.
            if (!(parameter is TouchActionEventArgs args))
            {
                return;
            }

            // Only the first move of a gesture fixes the start, so later moves extend the swipe
            // instead of restarting it.
            if (this.swipeDirectionStartX == 0)
            {
                this.swipeDirectionStartX = args.Location.X;
            }

            this.swipeDirectionMoveX = args.Location.X;
        }

        private async Task ReleasedExecute()
        {
            if (!this.IsEnabled)
            {
                return;
            }

            if (this.IsAnimating)
            {
                return;
            }

            // Offsets within plus or minus 2 count as a tap. Example: start 50 and last move 51
            // give offset 1, a tap that toggles.
            var minThreshold = 2; //Allow some error margin
            var offsetX = this.swipeDirectionMoveX - this.swipeDirectionStartX;

            //Detection taphold
            if (Abs(offsetX) <= minThreshold)
            {
                // After a tap the offset is within the threshold, so neither swipe branch below
                // can also fire.
                await this.UpdateSwitchStateAnimated();
            }

            //Detection swipe direction
            if (offsetX < -minThreshold)
            {
                // Leftward swipe, e.g. start 50 and end 40 give offset -10; it only turns a
                // checked switch off, and an unchecked or null switch stays as it is.
                if (this.IsChecked == true)
                {
                    await this.UpdateSwitchStateAnimated();
                }
            }

            if (offsetX > minThreshold)
            {
                // Rightward swipe only turns an unchecked switch on; a checked or null switch is
                // left unchanged.
                if (this.IsChecked == false)
                {
                    await this.UpdateSwitchStateAnimated();
                }
            }
        }

        /// <summary>
        /// Runs for every IsChecked change; UpdateSwitchState ignores it while IsAnimating is true.
        /// </summary>
        private static void IsCheckedChanged(BindableObject element, object oldValue, object newValue)
            => UpdateSwitchState((CustomSwitch)element);

        /// <summary>
        /// Null and true both map to +ThumbSlideRange and false to its negation; with range 10 that
        /// gives 10 or -10.
        /// </summary>
        private static double GetNewThumbPosition(CustomSwitch customSwitch)
        {
            if (customSwitch.IsChecked is null)
            {
                return customSwitch.ThumbSlideRange;
            }

            if (!customSwitch.IsChecked.Value)
            {
                return customSwitch.ThumbSlideRange * -1;
            }

            return customSwitch.ThumbSlideRange;
        }

        private static void UpdateSwitchState(CustomSwitch customSwitch)
        {
            // Skipped during an animation so a toggle's own IsChecked change does not snap the
            // thumb ahead of the slide.
            if (!customSwitch.IsAnimating)
            {
                if (customSwitch.IsChecked.HasValue)
                {
                    customSwitch.ThumbPosition = GetNewThumbPosition(customSwitch);

                    // A disabled switch still gets its thumb position but shows the Disabled state
                    // instead of the checked or normal one.
                    if (!customSwitch.IsEnabled)
                    {
                        VisualStateManager.GoToState(customSwitch, "Disabled");
                        return;
                    }

                    var state = customSwitch.IsChecked.Value ?
                        "ContentChecked" :
                        "Normal";

                    VisualStateManager.GoToState(customSwitch, state);
                }
            }
        }

        private async Task UpdateSwitchStateAnimated()
        {
            if (!this.IsEnabled)
            {
                UpdateSwitchState(this);
                return;
            }

            if (this.IsAnimating)
            {
                return;
            }

            // Set before flipping IsChecked because the setter runs IsCheckedChanged right away;
            // finding IsAnimating true, it leaves the thumb to the animation.
            this.IsAnimating = true;

            // Null stays null, so a null switch animates to +ThumbSlideRange and ends in the
            // Normal state without its value changing.
            this.IsChecked = this.IsChecked is null ?
                (bool?)null :
                (!this.IsChecked.Value);

            VisualStateManager.GoToState(this, "ContentPressed");

            // Read after the flip, so this is the end position for the new value.
            var newThumbPos = GetNewThumbPosition(this);

            // Child ranges are fractions of the 500 ms length: the circle fades in over 0 to 95
            // ms, the thumb slides over 0 to 150 ms, and the circle fades out over 100 to 250 ms.
            var animation = new Animation();

            animation.Add(
                0,
                0.19,
                new Animation(op => this.CircleOpacity = op, 0, 1, Easing.BounceOut));

            // The slide starts at 0, midway between the two end positions, not at the thumb's
            // current offset.
            animation.Add(
                0,
                0.3,
                new Animation((pos) => this.ThumbPosition = pos, 0, newThumbPos, Easing.CubicInOut));

            animation.Add(
                0.2,
                0.5,
                new Animation(op => this.CircleOpacity = op, 1, 0, Easing.BounceOut));

            // Commit starts the animation and returns at once, so the visual state below is set
            // while it runs.
            animation.Commit(
                owner: this,
                name: "SlideAnimation",
                rate: 16,
                length: 500);

            var state = this.IsChecked == true ?
                "ContentChecked" :
                "Normal";

            VisualStateManager.GoToState(this, state);

            // IsAnimating stays true for 300 ms, longer than the 150 ms slide but shorter than the
            // 500 ms animation, and releases in that time are ignored.
            await Task.Delay(300);

            this.IsAnimating = false;
        }
    }
}

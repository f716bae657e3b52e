/*
 * A toggle control whose IsToggled value is flipped by taps and by swipes toward the opposite
 * side. Its template thumb slides between two offsets around its centre. Each change of IsToggled
 * runs ChangeVisualState, which picks the On or Off visual state. Once the control is loaded, it
 * also animates the thumb and an optional circle, then calls ApplySwitchState to set their final
 * values. OnApplyTemplate looks up both template parts, and OnLoaded yields once before placing
 * the thumb.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Color = Microsoft.Maui.Graphics.Color;

namespace Velteto.Maui.Controls;

public class OSwitch : OContentView
{
    /// <summary>
    /// ApplySwitchState sets TranslationX on this part without a null check.
    /// </summary>
    private VisualElement thumbElement;
    /// <summary>
    /// Optional template part; every use checks it for null first.
    /// </summary>
    private VisualElement animationCircleElement;

    public OSwitch()
    {
        Loaded += OnLoaded;

        var tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += OnTapped;

        // A threshold of 2 lets a very short drag count as a swipe.
        var swipeRightGesture = new SwipeGestureRecognizer { Direction = SwipeDirection.Right, Threshold = 2 };
        swipeRightGesture.Swiped += OnSwiped;

        var swipeLeftGesture = new SwipeGestureRecognizer { Direction = SwipeDirection.Left, Threshold = 2 };
        swipeLeftGesture.Swiped += OnSwiped;

        GestureRecognizers.Add(tapGestureRecognizer);
        GestureRecognizers.Add(swipeLeftGesture);
        GestureRecognizers.Add(swipeRightGesture);
    }

    public Color AnimationCircleColor
    {
        get => (Color)GetValue(AnimationCircleColorProperty);
        set => SetValue(AnimationCircleColorProperty, value);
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

    /// <summary>
    /// Full travel of the thumb, split evenly around its centre: the default 20 puts it at -10 when
    /// off and +10 when on.
    /// </summary>
    public double TemplateThumbSlideRange
    {
        get => (double)GetValue(TemplateThumbSlideRangeProperty);
        set => SetValue(TemplateThumbSlideRangeProperty, value);
    }

    public bool IsToggled
    {
        get => (bool)GetValue(IsToggledProperty);
        set => SetValue(IsToggledProperty, value);
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        thumbElement = this.GetTemplateChildOrThrow<VisualElement>("thumbElement");
        animationCircleElement = this.GetTemplateChild<VisualElement>("animationCircleElement");
        ChangeVisualState();
    }

    private async void OnLoaded(object sender, EventArgs e)
    {
        // Give a chance for translation/layout to run.
        await Task.Yield();
        ApplySwitchState();
    }

    protected override async void ChangeVisualState()
    {
        base.ChangeVisualState();

        // A disabled switch is sent to neither On nor Off here, whatever IsToggled holds.
        if (IsEnabled && IsToggled)
        {
            VisualStateManager.GoToState(this, "On");
        }
        else if (IsEnabled && !IsToggled)
        {
            VisualStateManager.GoToState(this, "Off");
        }

        // The animation is skipped before loading and when the thumb already sits at its target
        // position.
        if (IsLoaded && thumbElement is not null && thumbElement.TranslationX != GetNewThumbPosition())
        {
            using var animation = new Animation();

            if (animationCircleElement is not null)
            {
                // Times are fractions of the whole animation: the circle fades in during the first
                // 19%, the thumb moves during the first 30%, and the circle fades out from 20% to
                // 50%.
                animation.Add(0, 0.19, new Animation(op => animationCircleElement.Opacity = op, 0, 1, Easing.BounceOut));
            }

            animation.Add(0, 0.3, new Animation(pos => thumbElement.TranslationX = pos, 0, GetNewThumbPosition(), Easing.CubicInOut));

            if (animationCircleElement is not null)
            {
                animation.Add(0.2, 0.5, new Animation(op => animationCircleElement.Opacity = op, 1, 0, Easing.BounceOut));
            }

            await AnimationHelper.CommitAsync(animation, this, "SlideAnimation", 16, 500);

            // The target is read again here, so if IsToggled flipped during the animation, the
            // thumb lands at the position for the current value and the circle is hidden.
            ApplySwitchState();
        }
    }

    private void ApplySwitchState()
    {
        if (animationCircleElement is not null)
        {
            animationCircleElement.Opacity = 0;
        }

        var newThumbPosition = GetNewThumbPosition();
        thumbElement.TranslationX = newThumbPosition;
    }

    private void OnTapped(object sender, TappedEventArgs e)
    {
        if (IsEnabled)
        {
            // XOR with true flips the value, and the TwoWay default binding mode carries it back
            // to the source.
            IsToggled ^= true;
        }
    }

    private void OnSwiped(object sender, SwipedEventArgs e)
    {
        if (!IsEnabled)
        {
            return;
        }

        // Only a swipe toward the other side toggles. Swiping left while off or right while on
        // changes nothing.
        if (e.Direction == SwipeDirection.Left && IsToggled == true ||
            e.Direction == SwipeDirection.Right && IsToggled == false)
        {
            IsToggled ^= true;
        }
    }

    private void OnIsToggledChanged()
    {
        ChangeVisualState();
    }

    private double GetNewThumbPosition()
    {
        // TemplateThumbSlideRange 30 gives 15 when toggled and -15 otherwise.
        return IsToggled ? TemplateThumbSlideRange * 0.5 : TemplateThumbSlideRange * -0.5;
    }

    public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(OSwitch), default(bool), BindingMode.TwoWay, propertyChanged: (b, _, _) => ((OSwitch)b).OnIsToggledChanged());

    public static readonly BindableProperty AnimationCircleColorProperty = BindableProperty.Create(nameof(AnimationCircleColor), typeof(Color), typeof(OSwitch), Colors.DeepPink);

    public static readonly BindableProperty BarColorProperty = BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(OSwitch), Colors.BlueViolet);

    public static readonly BindableProperty ThumbColorProperty = BindableProperty.Create(nameof(ThumbColor), typeof(Color), typeof(OSwitch), Colors.BlueViolet);

    public static readonly BindableProperty TemplateThumbSlideRangeProperty = BindableProperty.Create(nameof(TemplateThumbSlideRange), typeof(double), typeof(OSwitch), 20d);
}

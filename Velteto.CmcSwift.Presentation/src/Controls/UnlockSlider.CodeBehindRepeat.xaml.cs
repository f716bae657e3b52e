/*
 * A swipe-to-unlock control: the constructor wires press, move and release commands to handlers
 * that drag a thumb along a track. Press arms a drag, each move passes the finger's x position to
 * UpdateSliderLayout, and release either snaps the thumb to the end and sets IsUnlocked or
 * animates it back to the start. A false-to-true change of IsUnlocked runs HasBeenUnlockedCommand,
 * and a true-to-false change resets the layout. UpdateSliderLayout stores minPos and maxPos, which
 * release reads, so a size-change layout must come before a release is judged;
 * HasBeenUnlockedCommand's CanExecute gates all three handlers.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Velteto.CmcSwift.Presentation.GestureRecognizers;
using System.Waf.Applications;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Controls;

/// The custom slider.
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UnlockSlider : ContentView
{
    #region public properties

    /// The hold to unlock running command property.
    public static readonly BindableProperty HasBeenUnlockedCommandProperty = BindableProperty.Create(
        "HasBeenUnlockedCommand",
        typeof(ICommand),
        typeof(UnlockSlider),
        null,
        BindingMode.OneWay);

    /// Command which is executed after unlocking
    public ICommand HasBeenUnlockedCommand
    {
        // Run by OnIsUnlockedChanged on unlock; its CanExecute also enables or blocks every
        // gesture handler, and null leaves the slider always enabled.
        get => (ICommand)GetValue(HasBeenUnlockedCommandProperty);
        set => SetValue(HasBeenUnlockedCommandProperty, value);
    }

    /// The pressed command property.
    public static readonly BindableProperty PressedCommandProperty = BindableProperty.Create(
        "PressedCommand",
        typeof(ICommand),
        typeof(UnlockSlider),
        null,
        BindingMode.OneWay);

    /// Command which is executed after starting sliding the slider
    public ICommand PressedCommand
    {
        // The constructor assigns a command bound to PressedExecute, so a value set afterwards
        // replaces the internal handler.
        get => (ICommand)GetValue(PressedCommandProperty);
        set => SetValue(PressedCommandProperty, value);
    }

    /// The moved command property.
    public static readonly BindableProperty MovedCommandProperty = BindableProperty.Create(
        "MovedCommand",
        typeof(ICommand),
        typeof(UnlockSlider),
        null,
        BindingMode.OneWay);

    /// Command which is executed while the slider is being slided
    public ICommand MovedCommand
    {
        get => (ICommand)GetValue(MovedCommandProperty);
        set => SetValue(MovedCommandProperty, value);
    }

    /// The released command property.
    public static readonly BindableProperty ReleasedCommandProperty = BindableProperty.Create(
        "ReleasedCommand",
        typeof(ICommand),
        typeof(UnlockSlider),
        null,
        BindingMode.OneWay);

    /// Command which is executed after releasing the slider
    public ICommand ReleasedCommand
    {
        get => (ICommand)GetValue(ReleasedCommandProperty);
        set => SetValue(ReleasedCommandProperty, value);
    }

    /// The thumb size property.
    public static readonly BindableProperty ThumbSizeProperty =
        BindableProperty.Create(nameof(ThumbSize), typeof(double), typeof(UnlockSlider), 48.0, BindingMode.OneWay);

    /// Size of the slider's thumb
    public double ThumbSize
    {
        // Half of this value converts between the thumb's centre, which minPos and maxPos
        // describe, and its left edge in layout bounds.
        get => (double)GetValue(ThumbSizeProperty);
        set => SetValue(ThumbSizeProperty, value);
    }

    /// The max slider width property.
    public static readonly BindableProperty MaxSliderWidthProperty =
        BindableProperty.Create(nameof(MaxSliderWidth), typeof(double), typeof(UnlockSlider), 600.0, BindingMode.OneWay);

    /// Max width of the slider
    public double MaxSliderWidth
    {
        // Caps the track width; on a wider view the track is centred, leaving emptyMargin on each
        // side.
        get => (double)GetValue(MaxSliderWidthProperty);
        set => SetValue(MaxSliderWidthProperty, value);
    }

    /// The initial slider position property.
    public static readonly BindableProperty IsInitialStateProperty =
        BindableProperty.Create(nameof(IsInitialState), typeof(bool), typeof(UnlockSlider), true,
            BindingMode.OneWay);

    /// Flag which determines if the slider is in the initial position
    public bool IsInitialState
    {
        // False after the first accepted move and after an unlock; true again after a snap-back or
        // Reset.
        get => (bool)GetValue(IsInitialStateProperty);
        set => SetValue(IsInitialStateProperty, value);
    }


    /// Occurs when the IsUnlocked property has changed.
    private static void OnIsUnlockedChanged(BindableObject element, object oldValue, object newValue)
    {
        // A null old or new value or a sender of another type is ignored rather than cast.
        if (element is not UnlockSlider obj || oldValue == null || newValue == null)
        {
            return;
        }

        bool oldBoolean = (bool)oldValue;
        bool newBoolean = (bool)newValue;
        
        // Only the false-to-true edge runs the command, so setting true while already true runs
        // nothing.
        if (!oldBoolean && newBoolean)
        {
            obj.HasBeenUnlockedCommand?.Execute(null);
        }

        // On the true-to-false edge the thumb goes back to the start; x 0 is raised to minPos by
        // the clamp in UpdateSliderLayout.
        if (oldBoolean && !newBoolean)
        {
            obj.UpdateSliderLayout(0);
        }
    }
    
    /// The unlocked flag property.
    public static readonly BindableProperty IsUnlockedProperty = BindableProperty.Create(
        nameof(IsUnlocked),
        typeof(bool),
        typeof(UnlockSlider),
        false,
        BindingMode.OneWay,
        null,
        OnIsUnlockedChanged);

    /// Flag which determines if the slider has been unlocked
    public bool IsUnlocked
    {
        // While true, all three gesture handlers return at once, so the thumb stays at the end
        // until Reset or an outside write sets this false.
        get => (bool)GetValue(IsUnlockedProperty);
        set => SetValue(IsUnlockedProperty, value);
    }

    /// The text property.
    public static readonly BindableProperty TextProperty = BindableProperty.Create(
        nameof(Text),
        typeof(string),
        typeof(UnlockSlider),
        "Swipe to start",
        BindingMode.OneWay);

    /// Text which is shown at the slider
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    #endregion

    #region public methods

    /// Initializes a new instance of the <see cref="UnlockSlider"/> class.
    public UnlockSlider()
    {
        // Call generated method.
        this.InitializeComponent();

        // The release handler is async because it awaits the thumb animation before the final
        // layout.
        this.PressedCommand = new Xamarin.Forms.Command(this.PressedExecute);
        this.MovedCommand = new Xamarin.Forms.Command(this.MovedExecute);
        this.ReleasedCommand = new AsyncDelegateCommand(this.ReleasedExecute);

        // Layout depends on Width, so it is redone whenever the view's size changes.
        this.SizeChanged += this.OnSizeChanged;
    }

    /// Reset slider view
    public void Reset()
    {
        // When IsUnlocked was true, this triggers a reset through OnIsUnlockedChanged; the
        // explicit layout call below still covers the case where it was already false.
        this.IsUnlocked = false;
        this.IsInitialState = true;
        this.UpdateSliderLayout(0);
    }

    #endregion

    #region private methods

    /// <summary>
    /// NaN makes the first SizeChanged always lay out, since NaN fails every comparison but IsNaN.
    /// </summary>
    private double oldHeight = Double.NaN;
    private double oldWidth = Double.NaN;

    /// <summary>The size changed event.</summary>
    private void OnSizeChanged(object sender, EventArgs e)
    {
        // Width changes count too; the 0.01 tolerance ignores rounding noise, e.g. a width of 360
        // becoming 360.005 causes no relayout.
        bool heightChanged = Double.IsNaN(this.oldHeight) || Math.Abs(this.oldHeight - this.Height) > 0.01
                             || Math.Abs(this.oldWidth - this.Width) > 0.01;
        this.oldHeight = this.Height;
        this.oldWidth = this.Width;

        if (heightChanged)
        {
            this.UpdateSliderLayout(0);
        }
    }


    /// <summary>
    /// Execucte when slider has been pressed
    /// </summary>
    private void PressedExecute()
    {
        // A press is ignored while unlocked or while the unlock command cannot execute.
        if (this.IsUnlocked || !this.CanExecuteSlider())
        {
            return;
        }

        // The first-move flag makes the next move check that the finger started near the thumb.
        this.isPressed = true;
        this.isPressedFirstTime = true;
    }
    
    /// <summary>
    /// Range of the thumb's centre x, written only by UpdateSliderLayout and read by
    /// ReleasedExecute.
    /// </summary>
    private double minPos;
    private double maxPos;
    private bool isPressed;
    private bool isPressedFirstTime;

    /// <summary>
    /// Execucte when slider is being moved
    /// </summary>
    private void MovedExecute(object parameter)
    {
        if (this.IsUnlocked || !this.CanExecuteSlider())
        {
            return;
        }

        if (!this.isPressed || parameter is not TouchActionEventArgs args)
        {
            return;
        }

        if (this.isPressedFirstTime)
        {
            this.isPressedFirstTime = false;
            // The first move must land within 30 of the thumb's left edge plus 40; with the thumb
            // at X 10, a touch at 75 gives 25 and is accepted, one at 85 gives 35 and disarms the
            // drag until the next press.
            if (Math.Abs(this.thumb.Bounds.X + 40 - args.Location.X) > 30)
            {
                this.isPressed = false;
                return;
            }
        }

        this.IsInitialState = false;
        // The gradient fill shows while dragging; UpdateSliderLayout hides it again while the
        // thumb centre is below 35.
        this.gradientSlideBackground.Opacity = 1;
        this.UpdateSliderLayout(args.Location.X);
    }

    /// <summary>
    /// Execucte when slider has been released
    /// </summary>
    private async Task ReleasedExecute()
    {
        if (this.IsUnlocked || !this.CanExecuteSlider())
        {
            return;
        }

        // Cleared first so moves arriving after release no longer drag the thumb.
        this.isPressed = false;

        // Default target is the start: left edge at minPos minus half the thumb.
        Rectangle newBounds = new Rectangle(this.minPos - this.ThumbSize / 2, this.thumb.Bounds.Y, this.thumb.Bounds.Width, this.thumb.Bounds.Height);

        // Unlock when the thumb centre is within 10 of maxPos; with maxPos 326 and ThumbSize 48, X
        // 300 gives centre 324 and unlocks, while X 280 gives 304 and snaps back.
        if (Math.Abs(this.thumb.Bounds.X + this.ThumbSize / 2 - this.maxPos) < 10)
        {
            // Set before the animation, so HasBeenUnlockedCommand runs immediately rather than
            // after the 100 ms slide.
            this.IsUnlocked = true;
            newBounds.X = this.maxPos - this.ThumbSize / 2;

            await this.thumb.LayoutTo(
                newBounds,
                100,
                Easing.CubicInOut);
            // After the animation, the layout bounds are set again to match the thumb's final
            // position at maxPos.
            this.UpdateSliderLayout(this.maxPos);
            this.IsInitialState = false;

        }
        else
        {
            this.IsUnlocked = false;
            this.gradientSlideBackground.Opacity = 0;
            await this.thumb.LayoutTo(
                newBounds,
                350,
                Easing.CubicInOut);
            // newBounds.X is a left edge below minPos, so the clamp in UpdateSliderLayout puts the
            // centre exactly at minPos.
            this.UpdateSliderLayout(newBounds.X);
            this.IsInitialState = true;
        }
    }

    /// <summary>
    /// Check if command canexecute
    /// </summary>
    private bool CanExecuteSlider()
    {
        return this.HasBeenUnlockedCommand?.CanExecute(null) ?? true;
    }
    
    /// <summary>
    /// Update slider position
    /// </summary>
    /// <param name="locationX">Location of the thumb in slider</param>
    private void UpdateSliderLayout(double locationX)
    {
        // Example with ThumbSize 48 and MaxSliderWidth 600: Width 360 gives barX 34, minPos 34,
        // maxPos 326; Width 800 gives sliderWidth 600, emptyMargin 100, barX 134, minPos 134,
        // maxPos 666.
        double sliderMaxPos = 10;
        double sliderWidth = Math.Min(this.Width, this.MaxSliderWidth);
        // Together with the half-thumb added below, this centres the thumb vertically within
        // HeightRequest, not the measured Height.
        double thumbY = this.HeightRequest/2 - this.ThumbSize;
        double barY = 3;
        double sliderHeight = this.HeightRequest;

        double emptyMargin = this.Width > sliderWidth ? (this.Width - sliderWidth) / 2 : 0;
        
        double barX = this.Width/2 - sliderWidth/2 + sliderMaxPos + this.ThumbSize / 2;
        double barDrawMaxPos =  this.Width - (barX * 2);
        // The barX branch applies once Width reaches MaxSliderWidth, where the track is centred
        // with margins.
        this.minPos = sliderWidth < MaxSliderWidth ? (sliderMaxPos + this.ThumbSize / 2) :  barX;
        this.maxPos = sliderWidth < MaxSliderWidth ? this.minPos + barDrawMaxPos : barX + barDrawMaxPos;
        
        // Positions left of the start are raised to minPos.
        double sliderPos = Math.Max(this.minPos, locationX);
        
        if(sliderPos > this.maxPos) 
            sliderPos = this.maxPos - 2; //offset for the svg border

        // The end caps are squares as tall as the slider, placed around minPos and maxPos.
        AbsoluteLayout.SetLayoutBounds(this.barStart,
            new Rectangle(this.minPos - sliderMaxPos*2 - this.ThumbSize/2 + 4, 0, sliderHeight, sliderHeight));
        
        AbsoluteLayout.SetLayoutBounds(this.barRect,
            new Rectangle(barX, 0, this.maxPos - this.ThumbSize - emptyMargin + 13,
                sliderHeight));
        
        AbsoluteLayout.SetLayoutBounds(this.barEnd,
            new Rectangle(this.maxPos - sliderMaxPos*2 + 2, 0, sliderHeight, sliderHeight));
        
        AbsoluteLayout.SetLayoutBounds(this.thumb, new Rectangle(sliderPos - this.ThumbSize / 2, thumbY + this.ThumbSize/2, this.ThumbSize,
                    this.ThumbSize));
        AbsoluteLayout.SetLayoutBounds(this.gradientSlideBackground, new Rectangle(barX, barY,
            sliderPos - this.ThumbSize - emptyMargin + 13, sliderHeight - barY*2));

                // At rest the centre is minPos, 34 in the narrow example, so the gradient stays
                // hidden near the start.
                if (sliderPos < 35)
                {
                    this.gradientSlideBackground.Opacity = 0;
                }
        
        
        // arrows
        this.arrow1.Margin = new Thickness(72 + emptyMargin, 0, 0, 0);
        // The arrows shift with emptyMargin to follow a centred track; the instruction's margin
        // does not.
        this.arrow2.Margin = new Thickness(82 + emptyMargin, 0, 0, 0);
        this.arrow3.Margin = new Thickness(92 + emptyMargin, 0, 0, 0);
        
        this.swipeInstruction.Margin = new Thickness(100, 0, 0, 0);
    }

    #endregion
}

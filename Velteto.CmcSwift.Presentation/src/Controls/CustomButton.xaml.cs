/*
 * A tappable content view that turns separate touch-phase commands (down, moved, up, canceled)
 * into one execution of Command and drives its visual states. The constructor assigns four
 * commands bound to private handlers. A press checks Command.CanExecute and enters Pressed,
 * movement of more than 10 units on either axis cancels the tap, and release runs Command only if
 * the tap was not canceled. IsEnabled follows Command.CanExecute through a weak CanExecuteChanged
 * subscription that is replaced whenever Command changes. GoToState shows Disabled whenever
 * IsEnabled or the cached command state is false, and Normal or Pressed otherwise.
 */
using System;
using System.Waf.Foundation;
using Velteto.CmcSwift.Presentation.GestureRecognizers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomButton : ContentView
    {
        public static readonly BindableProperty IconGlyphProperty =
            BindableProperty.Create(nameof(IconGlyph), typeof(string), typeof(CustomButton), string.Empty,
                                    BindingMode.OneWay);

        public static readonly BindableProperty ForegroundColorProperty =
            BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(CustomButton),
                                    Color.HotPink, BindingMode.OneWay);

        public static readonly BindableProperty IconBackgroundColorProperty =
            BindableProperty.Create(nameof(IconBackgroundColor), typeof(Color), typeof(CustomButton),
                                    Color.Transparent, BindingMode.OneWay);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomButton), string.Empty,
                                    BindingMode.OneWay);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(CustomButton), string.Empty,
                                    BindingMode.OneWay);

        public static readonly BindableProperty HorizontalContentOptionsProperty =
            BindableProperty.Create(nameof(HorizontalContentOptions), typeof(LayoutOptions), typeof(CustomButton),
                                    LayoutOptions.Fill, BindingMode.OneWay);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(CustomButton),
                                    default(System.Windows.Input.ICommand), BindingMode.OneWay, propertyChanged: OnCommandPropertyChanged);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CustomButton), default(object),
                                    BindingMode.OneWay);

        public static readonly BindableProperty TabDownCommandProperty =
            BindableProperty.Create(nameof(TabDownCommand), typeof(Command), typeof(CustomButton), default(Command),
                                    BindingMode.OneWay);

        public static readonly BindableProperty MovedCommandProperty =
            BindableProperty.Create(nameof(MovedCommand), typeof(System.Windows.Input.ICommand), typeof(CustomSwitch),
                                    default(System.Windows.Input.ICommand), BindingMode.OneWay);

        public static readonly BindableProperty TabUpCommandProperty =
            BindableProperty.Create(nameof(TabUpCommand), typeof(Command), typeof(CustomButton), default(Command),
                                    BindingMode.OneWay);

        public static readonly BindableProperty TabCanceledCommandProperty =
                            BindableProperty.Create(nameof(TabCanceledCommand), typeof(Command), typeof(CustomButton),
                                                    default(Command), BindingMode.OneWay);

        public static readonly BindableProperty CustomContentProperty =
            BindableProperty.Create(nameof(CustomContent), typeof(object), typeof(CustomButton), default(object),
                                    BindingMode.OneWay);

        /// <summary>
        /// Handle for the weak CanExecuteChanged subscription on the current Command. It is removed
        /// before a new one is made, so only one command is observed at a time.
        /// </summary>
        private IWeakEventProxy canExecuteChangedProxy;
        /// <summary>
        /// Cached result of Command.CanExecute, refreshed on each press and on enable changes.
        /// UpExecute and GoToState read this value instead of asking the command again.
        /// </summary>
        private bool commandIsEnabled;
        /// <summary>
        /// Location of the first move event after a press, not of the press itself. It stays null
        /// until that first move arrives.
        /// </summary>
        private Point? pressedStartPos;
        /// <summary>
        /// Set once movement passes the threshold. It stays true until the next accepted press, so
        /// later moves and the release are ignored.
        /// </summary>
        private bool isTabCanceledByMoving;

        public CustomButton()
        {
            InitializeComponent();

            // The handlers are exposed as bindable commands so that touch input bound to them
            // reaches this control. Replacing one of them from outside disconnects its handler.
            TabDownCommand = new Command(this.DownExecute);
            MovedCommand = new Command<object>(this.MovedExecute);
            TabUpCommand = new Command(this.UpExecute);
            TabCanceledCommand = new Command<object>(this.CanceledExecute);
        }

        public object CustomContent
        {
            get { return GetValue(CustomContentProperty); }
            set { SetValue(CustomContentProperty, value); }
        }

        public string IconGlyph
        {
            get { return (string)GetValue(IconGlyphProperty); }
            set { SetValue(IconGlyphProperty, value); }
        }

        public Color ForegroundColor
        {
            get { return (Color)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        public Color IconBackgroundColor
        {
            get { return (Color)GetValue(IconBackgroundColorProperty); }
            set { SetValue(IconBackgroundColorProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public LayoutOptions HorizontalContentOptions
        {
            get { return (LayoutOptions)GetValue(HorizontalContentOptionsProperty); }
            set { SetValue(HorizontalContentOptionsProperty, value); }
        }

        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public Command TabDownCommand
        {
            get { return (Command)GetValue(TabDownCommandProperty); }
            set { SetValue(TabDownCommandProperty, value); }
        }

        public System.Windows.Input.ICommand MovedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(MovedCommandProperty); }
            set { SetValue(MovedCommandProperty, value); }
        }

        public Command TabUpCommand
        {
            get { return (Command)GetValue(TabUpCommandProperty); }
            set { SetValue(TabUpCommandProperty, value); }
        }

        public Command TabCanceledCommand
        {
            get { return (Command)GetValue(TabCanceledCommandProperty); }
            set { SetValue(TabCanceledCommandProperty, value); }
        }

        private void CommandOnCanExecuteChanged(object sender, EventArgs e)
        {
            // With no Command, the button disables itself. UpdateIsEnabledState is also called
            // directly because SetValue raises no change when IsEnabled already holds this value,
            // and the visual state would otherwise not refresh.
            SetValue(IsEnabledProperty, Command?.CanExecute(CommandParameter) ?? false);

            UpdateIsEnabledState();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Any change to IsEnabled, whether from outside or from the command, recomputes the
            // cached command state and resets the look to Normal or Disabled.
            if (propertyName == IsEnabledProperty.PropertyName)
            {
                UpdateIsEnabledState();
            }
        }

        private static void OnCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var @this = (CustomButton)bindable;
            @this.canExecuteChangedProxy?.Remove();
            if (newValue is System.Windows.Input.ICommand command)
            {
                // With the weak subscription, the command can outlive the button without holding
                // it. IsEnabled is then set from CanExecute using the current CommandParameter.
                @this.canExecuteChangedProxy = WeakEvent.CanExecuteChanged.Add(command, @this.CommandOnCanExecuteChanged);
                @this.SetValue(IsEnabledProperty, @this.Command?.CanExecute(@this.CommandParameter) ?? false);
            }
            else
            {
                // A null Command only drops the subscription, and IsEnabled keeps its last value.
                @this.canExecuteChangedProxy = null;
            }
        }

        private void UpdateIsEnabledState()
        {
            this.commandIsEnabled = this.Command?.CanExecute(this.CommandParameter) ?? false;

            // Always leaves the pressed look, so a press in progress shows Normal or Disabled
            // after an enable change.
            this.GoToState(pressed: false);
        }

        private void DownExecute()
        {
            // CanExecute is asked again on every press. A refused press returns before the reset
            // below, so the flags from the previous gesture stay as they were.
            this.commandIsEnabled = this.Command?.CanExecute(this.CommandParameter) ?? false;
            if (!IsEnabled || !commandIsEnabled)
            {
                return;
            }

            // Resetting here lets the first move event record the start point and clears any
            // cancel left by the previous gesture.
            this.pressedStartPos = null;
            this.isTabCanceledByMoving = false;
            this.GoToState(pressed: true);
        }

        private void UpExecute()
        {
            // commandIsEnabled holds the value last cached, normally at press time. Command
            // therefore runs only if it was executable then and the gesture was not canceled by
            // movement.
            if (this.isTabCanceledByMoving || !IsEnabled || !this.commandIsEnabled)
            {
                return;
            }

            this.GoToState(pressed: false);
            // The visual state is reset before executing, so the button is already back in Normal
            // even if Command throws.
            this.Command?.Execute(CommandParameter);
        }

        private void MovedExecute(object parameter)
        {
            if (this.isTabCanceledByMoving)
            {
                return;
            }

            if (this.IsEnabled == true)
            {
                if (parameter is TouchActionEventArgs touchArgs)
                {
                    // The threshold is measured in the units of TouchActionEventArgs.Location and
                    // checked on each axis separately. With a start of (100,100), a move to
                    // (105,112) differs by 12 in Y and cancels the tap, while (108,108) does not.
                    int size = 10;

                    if (this.pressedStartPos == null)
                    {
                        // The first move sets the reference point, so any drift between the press
                        // and the first move event is not counted.
                        this.pressedStartPos = touchArgs.Location;
                    }

                    if (Math.Abs(this.pressedStartPos.Value.X - touchArgs.Location.X) > size
                        || Math.Abs(this.pressedStartPos.Value.Y - touchArgs.Location.Y) > size)
                    {
                        this.isTabCanceledByMoving = true;
                        // Clearing the start point here is harmless because the flag above makes
                        // later moves return early until the next press.
                        this.pressedStartPos = null;
                        this.GoToState(pressed: false);
                    } 
                }
            }
        }
        
        private void CanceledExecute(object parameter)
        {
            // A canceled touch only clears the pressed look. It neither executes Command nor sets
            // the moved-cancel flag.
            if (this.IsEnabled == true)
            {
                this.GoToState(pressed: false);
            }
        }

        private void GoToState(bool pressed)
        {
            var state = pressed ? "Pressed" : "Normal";
            // Disabled is applied to customButton alone, so label keeps whatever state it last
            // had. Normal and Pressed are applied to both elements.
            if (!IsEnabled || !this.commandIsEnabled)
            {
                VisualStateManager.GoToState(customButton, "Disabled");
            }
            else
            {
                VisualStateManager.GoToState(customButton, state);
                VisualStateManager.GoToState(label, state);
            }
        }
    }
}

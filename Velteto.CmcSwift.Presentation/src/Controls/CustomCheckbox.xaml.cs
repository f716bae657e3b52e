/*
 * A tappable checkbox view whose nullable IsChecked value picks one of the visual states
 * ContentChecked, Normal or Disabled. The constructor installs its own async release command.
 * Running that command flips IsChecked, sets the state directly and keeps an animating flag raised
 * for 150 ms, so repeated taps are ignored. Outside changes to IsChecked go through the
 * property-changed callback, which applies a state only when no toggle is running and a value is
 * set.
 */
using System;
using System.Threading.Tasks;
using System.Waf.Applications;
using System.Windows.Input;

using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public partial class CustomCheckbox : ContentView
    {
        #region Commands

        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(CustomCheckbox), string.Empty, BindingMode.OneWay);

        /// <summary>
        /// Two-way, so a toggle made by tapping flows back to the bound source; the callback
        /// re-applies the visual state on each change.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool?), typeof(CustomCheckbox), null, BindingMode.TwoWay, propertyChanged: IsCheckedChanged);

        public static readonly BindableProperty ReleasedCommandProperty = BindableProperty.Create("ReleasedCommand", typeof(ICommand), typeof(CustomCheckbox), null, BindingMode.OneWay);

        /// <summary>
        /// Written only by the toggle routine; while it is true, both taps and the property-changed
        /// callback skip their state work.
        /// </summary>
        public static readonly BindableProperty IsAnimatingProperty = BindableProperty.Create("IsAnimating", typeof(bool), typeof(CustomCheckbox), false, BindingMode.OneWay);

        public static readonly BindableProperty CustomCheckboxColorProperty = BindableProperty.Create("CustomCheckboxColor", typeof(Color), typeof(CustomCheckbox), Color.Transparent, BindingMode.OneWay);


        #endregion

        #region Parameters

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color CustomCheckboxColor
        {
            get => (Color)GetValue(CustomCheckboxColorProperty);
            set => SetValue(CustomCheckboxColorProperty, value);
        }

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public bool IsAnimating
        {
            get => (bool)GetValue(IsAnimatingProperty);
            set => SetValue(IsAnimatingProperty, value);
        }

        public ICommand ReleasedCommand
        {
            get => (ICommand)GetValue(ReleasedCommandProperty);
            set => SetValue(ReleasedCommandProperty, value);
        }

        #endregion

        #region Constructor

        // Constructor
        public CustomCheckbox()
        {
            InitializeComponent();
            // The default command is null, and any ReleasedCommand assigned after construction
            // replaces this toggle behaviour.
            ReleasedCommand = new AsyncDelegateCommand(ReleasedExecute);
            // IsChecked still holds its null default here, so this call applies no state; a state
            // first appears once a value is set.
            UpdateCheckboxState(this);
        }

        #endregion

        #region Private Methods

        private async Task ReleasedExecute()
        {
            // Checked here and again inside the animated update, so a disabled or mid-toggle
            // checkbox ignores the release.
            if (this.IsEnabled && !IsAnimating)
            {
                await UpdateCheckboxStateAnimated();
            }
        }

        private static void IsCheckedChanged(BindableObject element, object oldValue, object newValue)
        {
            UpdateCheckboxState((CustomCheckbox)element);
        }

        private static void UpdateCheckboxState(CustomCheckbox customCheckbox)
        {
            // A null IsChecked leaves the current visual state unchanged, and Disabled takes
            // priority over the checked value.
            if (!customCheckbox.IsAnimating && customCheckbox.IsChecked.HasValue)
            {
                if (!customCheckbox.IsEnabled)
                {
                    VisualStateManager.GoToState(customCheckbox, "Disabled");
                }
                else
                {
                    string state = customCheckbox.IsChecked.Value ? "ContentChecked" : "Normal";
                    VisualStateManager.GoToState(customCheckbox, state);
                }
            }
        }

        private async Task UpdateCheckboxStateAnimated()
        {
            if (!this.IsEnabled)
            {
                UpdateCheckboxState(this);
                return;
            }

            if (IsAnimating) return;
            IsAnimating = true;

            // Lifted negation turns true into false and false into true, but null stays null.
            // Setting the value fires IsCheckedChanged, which skips its work because IsAnimating
            // is already true, so the state is set just below.
            IsChecked = !IsChecked;

            // A value that is still null after the flip shows Normal.
            string state = IsChecked == true ? "ContentChecked" : "Normal";
            VisualStateManager.GoToState(this, state);

            // Holds IsAnimating true for 150 ms, so taps in that window are dropped.
            await Task.Delay(150);

            IsAnimating = false;
        }

        #endregion
    }
}

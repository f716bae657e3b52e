/*
 * A Xamarin.Forms view that edits a bound quantity object through a text entry and writes the
 * typed text back only when the entry completes, loses focus or is stepped. Setting Quantity
 * subscribes the control, through weak event proxies, to that object's DisplayText changes and
 * errors. Those events keep the entry text and ValidationError current. UpdateStyle and a popup
 * then show the error state. EntryCompleted is the single commit path: unfocus, the Completed key
 * and increment/decrement all route through it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Waf.Foundation;
using Velteto.Quantities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Controls
{
    /// <summary>
    /// This is a control for editing a quantity. It displays the text of the quantity and an optional unit text. 
    /// The value of the entry is not updated until the entry is completed. This prevents a calculation for the 
    /// whole test setup after each char entry. The class also supports increment and decrement buttons with a 
    /// small UI demand (no extra buttons are displayed).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuantityEntry : ContentView, IQuantityController
    {
        /// <summary>
        /// Two-way binding; on every change the static callback hands the new value to the instance
        /// QuantityChanged, which rewires the event subscriptions.
        /// </summary>
        public static readonly BindableProperty QuantityProperty = BindableProperty.Create("Quantity", typeof(QuantityBase), typeof(QuantityEntry),
            defaultBindingMode: BindingMode.TwoWay, propertyChanged: QuantityChanged);

        /// <summary>
        /// Holds the quantity's DisplayText errors joined by newlines, or an empty string when
        /// there are none; UpdateStyle treats empty and null alike as "no error".
        /// </summary>
        public static readonly BindableProperty ValidationErrorProperty = BindableProperty.Create("ValidationError", typeof(string), typeof(QuantityEntry), 
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty IsTextVisibleProperty = BindableProperty.Create("IsTextVisible", typeof(bool), typeof(QuantityEntry), 
            defaultValue: true, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty UnitTextColorProperty = BindableProperty.Create(nameof(UnitTextColor), typeof(Color), typeof(QuantityEntry),
            defaultValue: Color.FromHex("#ff353c46"), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// These colours are read from application resources in the constructor; when a key is
        /// missing the field keeps default(Color).
        /// </summary>
        private readonly Color backgroundGray;
        private readonly Color bottomLineGray;
        private readonly Color bottomLineBlue;
        private ValidationPopup validationPopup;

        /// <summary>
        /// Subscriptions to the current quantity's events; they are removed before a new quantity
        /// is attached so a replaced quantity no longer updates this control.
        /// </summary>
        private IWeakEventProxy quantityPropertyChangedProxy;
        private IWeakEventProxy quantityErrorsChangedProxy;
        /// <summary>
        /// Re-entrancy guard: EntryCompleted is async and can be triggered again by Completed,
        /// Unfocused or AddQuantity while an alert is still awaited.
        /// </summary>
        private bool entryCompletedRunning;

        public QuantityEntry()
        {
            InitializeComponent();
            entry.Focused += EntryOnFocused;
            entry.Completed += EntryCompleted;
            entry.Unfocused += EntryUnfocused;
            // Requires Application.Current to exist when the control is constructed.
            if (Application.Current.Resources.TryGetValue("Color.Slate105", out object color))
            {
                backgroundGray = (Color) color;
            }
            if (Application.Current.Resources.TryGetValue("Color.Slate80", out object secColor))
            {
                bottomLineGray = (Color) secColor;
            }
            if (Application.Current.Resources.TryGetValue("Color.FrenchBlue45", out object bldColor))
            {
                bottomLineBlue = (Color) bldColor;
            }
        }

        public event EventHandler<CompletedEventArgs> Completed;
        /// <summary>
        /// Backing delegate for the explicit interface event; it is raised only from
        /// UpdateEntryText.
        /// </summary>
        event EventHandler<TextChangingEventArgs> textChanging;
        event EventHandler<TextChangingEventArgs> IQuantityController.TextChanging
        {
            add
            {
                textChanging += value;
            }

            remove
            {
                textChanging -= value;
            }
        }

        public QuantityBase Quantity
        {
            get => (QuantityBase)GetValue(QuantityProperty);
            set => SetValue(QuantityProperty, value);
        }

        public string ValidationError
        {
            get => (string)GetValue(ValidationErrorProperty);
            set => SetValue(ValidationErrorProperty, value);
        }

        public bool IsTextVisible
        {
            get => (bool)GetValue(IsTextVisibleProperty);
            set => SetValue(IsTextVisibleProperty, value);
        }

        public Color UnitTextColor
        {
            get => (Color)GetValue(UnitTextColorProperty);
            set => SetValue(UnitTextColorProperty, value);
        }

        /// <summary>
        /// Steps up by 100 display resolutions of the quantity.
        /// </summary>
        public void IncrementQuantity()
        {
            AddQuantity(100);
        }

        public void DecrementQuantity()
        {
            AddQuantity(-100);
        }

        /// <summary>
        /// Commits any pending typed text first so the step applies to the entered value;
        /// EntryCompleted is not awaited, but when no alert is shown it finishes synchronously
        /// before the step is computed. Example: resolution 0.01 and factor 100 give an increment
        /// of 1, and with a multiplier factor of 1000 DisplayValue rises by 0.001. The step is
        /// tried on a clone and copied to the real quantity only when the clone has no min/max
        /// error; otherwise nothing changes and no message appears.
        /// </summary>
        private void AddQuantity(int factor)
        {
            if (Quantity == null)
            {
                return;
            }

            EntryCompleted();

            double increment = Quantity.GetDisplayResolution() * factor;
            QuantityBase newValue = Quantity.Clone();
            double newDisplayValue = Quantity.DisplayValue + increment / Quantity.Multiplier.Factor;
            newValue.DisplayValue = newDisplayValue;
            if (string.IsNullOrEmpty(newValue.GetMinMaxError()))
            {
                Quantity.DisplayValue = newDisplayValue;
            }
        }

        public void FocusEntry()
        {
            // Returns before any styling or popup while the entry is not yet initialized.
            if (!entry.IsInitialized)
                return;
            VisualTreeHelper.UpdateAllTabIndex(this);
            bottomLine.BackgroundColor = bottomLineBlue;
            ShowValidationMessage(ValidationError);
        }

        public void UnfocusEntry()
        {
            // Commits the text before restyling; UpdateStyle also replaces the blue focus line
            // with the gray or error colour.
            EntryCompleted();
            UpdateStyle();
        }

        private void EntryOnFocused(object sender, FocusEventArgs e)
        {
            FocusEntry();
        }

        private void EntryUnfocused(object sender, FocusEventArgs e)
        {
            UnfocusEntry();
        }

        private void EntryCompleted(object sender, EventArgs e)
        {
            EntryCompleted();
        }

        /// <summary>
        /// Validates in two phases: the text is applied to a clone and range-checked, and only then
        /// applied to the bound quantity, so invalid input never reaches it.
        /// </summary>
        private async void EntryCompleted()
        {
            if(Quantity == null || entryCompletedRunning)
            {
                return;
            }
            entryCompletedRunning = true;
            Exception exception = null;

            // Writes the entry text only when it differs and is non-empty, so clearing the entry
            // leaves the quantity unchanged; a parse failure is stored in the shared exception
            // variable and shown as an alert.
            async Task SetQuantityValue(QuantityBase quantity)
            {
                try
                {
                    if (quantity.DisplayText != entry.Text && !string.IsNullOrEmpty(entry.Text))
                    {
                        quantity.DisplayText = entry.Text;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    await Application.Current.MainPage.DisplayAlert(
                        Properties.Resources.ValidationTitle,
                        Properties.Resources.ValidationFormatIncorrect,
                        Properties.Resources.Ok);
                }
            }

            // Any popup from focusing is closed before new alerts can appear.
            HideValidationMessage();
            try
            {
                //first validate the quantity with a clone (SetQuantityValue) and after that, submit the value
                QuantityBase value = Quantity.Clone();
                await SetQuantityValue(value);
                // The range check runs only when the text parsed and actually changed the value,
                // so re-completing an unchanged entry raises no alert.
                if (exception == null && value.DisplayText != Quantity.DisplayText)
                {
                    string error = value.GetMinMaxError();
                    if (!string.IsNullOrEmpty(error))
                    {
                        exception = new FormatException(error);
                        await Application.Current.MainPage.DisplayAlert(
                        Properties.Resources.ValidationTitle,
                        error,
                        Properties.Resources.Ok);
                    }
                }
                // Without an error the same text is applied to the bound quantity; otherwise it
                // keeps its previous value.
                if (exception == null)
                {
                    await SetQuantityValue(Quantity);
                }
                // Resets the entry to the quantity's own text, which discards rejected input and
                // shows the quantity's formatting of accepted input.
                UpdateEntryText();
                // Subscribers receive null on success, or the parse exception or range
                // FormatException.
                Completed?.Invoke(this, new CompletedEventArgs(exception));
            }
            finally
            {
                // Cleared in finally so a throwing alert or handler cannot leave the control stuck
                // ignoring completions.
                entryCompletedRunning = false;
            }
        }

        /// <summary>
        /// A TextChanging subscriber can set Handled to keep entry.Text from being overwritten;
        /// with a null quantity the entry text is set to null.
        /// </summary>
        private void UpdateEntryText()
        {
            bool handled = false;
            if (textChanging != null)
            {
                var e = new TextChangingEventArgs(Quantity?.DisplayText);
                textChanging(this, e);
                handled = e.Handled;
            }
            if (!handled)
            {
                entry.Text = Quantity?.DisplayText;
            }
        }

        /// <summary>
        /// Detaches from the old quantity before anything else, then refreshes text and errors even
        /// for null, and subscribes only to a non-null quantity.
        /// </summary>
        private void QuantityChanged(QuantityBase newValue)
        {
            quantityPropertyChangedProxy?.Remove();
            quantityPropertyChangedProxy = null;
            quantityErrorsChangedProxy?.Remove();
            quantityErrorsChangedProxy = null;

            UpdateEntryText();
            UpdateValidationError();

            if (newValue != null)
            {
                quantityPropertyChangedProxy = WeakEvent.PropertyChanged.Add(newValue, QuantityPropertyChanged);
                quantityErrorsChangedProxy = WeakEvent.ErrorsChanged.Add(newValue, QuantityErrorsChanged);
            }
        }

        private void QuantityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayText notifications matter; other property changes are ignored.
            if (e.PropertyName == nameof(QuantityBase.DisplayText))
            {
                UpdateEntryText();
            }
        }

        private void QuantityErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            if (e.PropertyName == nameof(QuantityBase.DisplayText))
            {
                UpdateValidationError();
            }
        }

        /// <summary>
        /// hasError captures the state before the update so that UpdateStyle runs only when error
        /// presence flips. Example: errors "A" and "B" become "A" + newline + "B"; a null quantity
        /// yields an empty string.
        /// </summary>
        private void UpdateValidationError()
        {
            bool hasError = !string.IsNullOrEmpty(ValidationError);
            string newError = string.Join(Environment.NewLine, Quantity?.GetErrors(nameof(QuantityBase.DisplayText)) ?? Array.Empty<System.ComponentModel.DataAnnotations.ValidationResult>());
            if (ValidationError != newError)
            {
                ValidationError = newError;
            }

            if (hasError != !string.IsNullOrEmpty(ValidationError))
            {
                UpdateStyle();
            }
        }

        private void UpdateStyle()
        {
            // The local is true when ValidationError is empty. Then the gray colours apply and the
            // entry spans both columns. With an error, the entry moves to column 1, validationInfo
            // is shown and the backgrounds turn yellow.
            bool hasError = string.IsNullOrEmpty(ValidationError);
            bottomLine.BackgroundColor = hasError ? bottomLineGray : Color.FromHex("#f2d503");
            validationInfo.IsVisible = !hasError;
            entry.SetValue(Grid.ColumnProperty, hasError ? 0 : 1);
            entry.SetValue(Grid.ColumnSpanProperty, hasError ? 2 : 1);
            mainBackground.BackgroundColor = hasError ? backgroundGray : Color.FromHex("#FDFAD4");
        }

        /// <summary>
        /// Each new message closes the previous popup first, so at most one popup from this control
        /// is open; an empty message leaves any existing popup as it is.
        /// </summary>
        private void ShowValidationMessage(string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                validationPopup?.Close();
                validationPopup = new ValidationPopup() { ErrorText = errorMessage };
                validationPopup.ErrorText = errorMessage;
                validationPopup.Show();
            }
        }

        private void HideValidationMessage()
        {
            if( validationPopup != null)
            {
                validationPopup.Close();
                validationPopup = null;
            }
        }

        /// <summary>
        /// The old value is ignored because the instance tracks its own proxies to the previous
        /// quantity.
        /// </summary>
        private static void QuantityChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((QuantityEntry)bindable).QuantityChanged((QuantityBase)newValue);
        }
    }
}

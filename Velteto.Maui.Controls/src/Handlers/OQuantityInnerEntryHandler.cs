/*
 * Android handler for the inner text field of a quantity entry. It replaces the system keyboard
 * with an in-app numeric keyboard, or with a numeric picker when the owning entry is an
 * OPickerQuantityEntry, docked at the bottom of the activity's content view. Hardware keys and
 * on-screen keys become text edits, confirm, restore, increment or decrement of the parent
 * quantity, or focus moves. Gaining focus shows the keyboard, hooks the back button and scrolls
 * the field clear; losing focus undoes both.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Velteto.Maui.Controls.NumericKeyboards;
using Velteto.Maui.Controls.NumericPickers.Android;
using Velteto.Quantities;
using System;
using System.Threading.Tasks;
using GeneratedEnumAttribute = Android.Runtime.GeneratedEnumAttribute;

namespace Velteto.Maui.Controls.Handlers;

public class OQuantityInnerEntryHandler : EntryHandler
{
    protected override AppCompatEditText CreatePlatformView()
    {
        return new NativeEntry(Context, (OQuantityInnerEntry)VirtualView);
    }

    /// <summary>
    /// The native setup runs before the base connection. It finds or creates the keyboard view,
    /// which OnFocusChange later dereferences without a null check.
    /// </summary>
    protected override void ConnectHandler(AppCompatEditText platformView)
    {
        ((NativeEntry)platformView).ConnectHandler();
        base.ConnectHandler(platformView);
    }

    protected override void DisconnectHandler(AppCompatEditText platformView)
    {
        ((NativeEntry)platformView).DisconnectHandler();
        base.DisconnectHandler(platformView);
    }

    private sealed class NativeEntry : AppCompatEditText, IKeyboardParent, View.IOnKeyListener
    {
        private readonly OQuantityInnerEntry               entry;
        private readonly Lazy<OQuantityEntry>              quantityEntry;
        private          NumericKeyboard?                  numericKeyboard;
        private          NumericPickers.Android.NumericPicker? numericPicker;

        public NativeEntry(Context context, OQuantityInnerEntry entry)
            : base(context)
        {
            this.entry         = entry;
            quantityEntry      = new Lazy<OQuantityEntry>(entry.GetParent<OQuantityEntry>());
        }

        public void ConnectHandler()
        {
            CreateHiddenCustomKeyboard();
            InputType              = InputTypes.ClassText;
            SetTextIsSelectable(true);
            SetSelectAllOnFocus(true);
            // Suppresses the system keyboard on focus, so input comes only from the custom
            // keyboard and the key listener.
            ShowSoftInputOnFocus = false;
            FocusChange          += OnFocusChange;
            SetOnKeyListener(this);
        }

        public void DisconnectHandler()
        {
            FocusChange -= OnFocusChange;
            // BackButtonPressing is static, so a subscription left in place would keep this view
            // reachable and clear its focus on back presses.
            ONavigationPage.BackButtonPressing -= SystemBackButtonPressing;
        }

        private void CreateHiddenCustomKeyboard()
        {
            // We search numeric keyboard in root decor element 
            bool isPickerInput = quantityEntry.Value is OPickerQuantityEntry;
            ViewGroup tmpRootView = GetRootView();
            // Reuses a keyboard already attached as a direct child of the content view and stops
            // at the first match. Picker inputs accept only a NumericPicker; other inputs accept
            // only a NumericKeyboard that is not a picker.
            for (int i = 0, count = tmpRootView.ChildCount; i < count && numericKeyboard == null; i++)
            {
                View childView = tmpRootView.GetChildAt(i);
                if (childView is NumericPickers.Android.NumericPicker picker)
                {
                    if (isPickerInput)
                        numericKeyboard = numericPicker = picker;
                }
                else if (childView is NumericKeyboard keyboard && !isPickerInput)
                    numericKeyboard = keyboard;
            }

            // If none is found, a new one is added with match-parent width (-1), wrap-content
            // height (-2) and a rule that aligns it to the parent's bottom. Later entries then
            // find it in the scan above.
            if (numericKeyboard == null)
            {
                numericKeyboard = isPickerInput
                                      ? numericPicker = new NumericPickers.Android.NumericPicker(Context)
                                      : new NumericKeyboard(Context);

                var layoutParams = new RelativeLayout.LayoutParams(-1, -2);
                layoutParams.AddRule(LayoutRules.AlignParentBottom);
                tmpRootView.AddView(numericKeyboard, layoutParams);
            }
        }

        public bool OnKey(View? v, [GeneratedEnum] Keycode keyCode, KeyEvent? e)
        {
            if (e == null)
                return false;

            // if enter key pressed
            if (e.KeyCode == Keycode.Enter || (int)e.KeyCode == 160)
            {
                if (e.Action == KeyEventActions.Down ) //We resolve it on key up, otherwise we have second request to show next element
                    return true;
                KeyConfirmAction();
                return true;
            }

            if (e.KeyCode == Keycode.Escape)
            {
                if (e.Action == KeyEventActions.Up)
                    return true;
                KeyEscapeAction();
                return true;
            }

            if (e.KeyCode is Keycode.DpadUp or Keycode.VolumeUp or Keycode.PageUp)
            {
                if (e.Action == KeyEventActions.Up)
                    return true;
                KeyUpAction();
                return true;
            }

            if (e.KeyCode is Keycode.DpadDown or Keycode.VolumeDown or Keycode.PageDown)
            {
                if (e.Action == KeyEventActions.Up)
                    return true;
                KeyDownAction();
                return true;
            }

            // Numpad digits map by offset: Numpad7 minus Numpad0 gives 7, which is passed to
            // NumericKeyboardKeys.GetKey.
            if (e.KeyCode >= Keycode.Numpad0 && e.KeyCode <= Keycode.Numpad9)
            {
                if (e.Action == KeyEventActions.Up)
                    return true;
                KeyboardActionKeyPressed(NumericKeyboardKeys.GetKey((int)(e.KeyCode - Keycode.Numpad0)));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Control keys are dispatched first. Any other key edits the text through the MAUI entry,
        /// which keeps its cursor and selection in step.
        /// </summary>
        public void KeyboardActionKeyPressed(KeyboardKey key)
        {
            if (key == NumericKeyboardKeys.KeyConfirm)
            {
                KeyConfirmAction();
                return;
            }

            if (key == NumericKeyboardKeys.KeyEsc)
            {
                KeyEscapeAction();
                return;
            }

            if (key == NumericKeyboardKeys.KeyUp)
            {
                KeyUpAction();
                return;
            }

            if (key == NumericKeyboardKeys.KeyDown)
            {
                KeyDownAction();
                return;
            }

            if (key == NumericKeyboardKeys.KeyNext)
            {
                CommitAndFocusNext();
                return;
            }

            if (key == NumericKeyboardKeys.KeyClose)
            {
                ClearFocus();
                return;
            }

            // Android allows the selection anchor to sit after its end, so the smaller index is
            // taken as the start and the distance as the length.
            int    selectionStart  = SelectionStart < SelectionEnd ? SelectionStart : SelectionEnd;
            int    selectionLength = Math.Abs(SelectionEnd - SelectionStart);
            string text            = entry.Text ?? string.Empty;
            // Backspace with no selection deletes the character before the cursor. For example,
            // "123" with the cursor at 2 becomes "13" with the cursor at 1.
            if (key == NumericKeyboardKeys.KeyBackspace && text.Length > 0 && selectionStart > 0 && selectionLength == 0)
            {
                entry.Text           = text.Remove(selectionStart - 1, 1);
                entry.CursorPosition = selectionStart - 1;
                entry.SelectionLength   = 0;
            }
            else if (key == NumericKeyboardKeys.KeyBackspace && selectionLength > 0)
            {
                entry.Text           = text.Remove(selectionStart, selectionLength);
                entry.CursorPosition = selectionStart;
                entry.SelectionLength   = 0;
            }
            else if (key == NumericKeyboardKeys.KeyBackspace && selectionStart == 0)
                return;
            else
            {
                // Other keys replace any selection with key.Char, which must not be null. Typing 5
                // over all of "123" gives "5" with the cursor at 1.
                if (selectionLength > 0)
                    text = text.Remove(selectionStart, selectionLength);
                entry.Text = text.Insert(selectionStart, key.Char ?? throw new InvalidOperationException("Key.Char must not be null"));
                entry.CursorPosition = text.Length < entry.Text.Length
                                           ? selectionStart + 1
                                           : selectionStart;
                entry.SelectionLength = 0;
            }
        }

        /// <summary>
        /// Stores a value from the keyboard into the parent's quantity. It does nothing while that
        /// quantity is null.
        /// </summary>
        public void TryCommitValue(double value)
        {
            var qty = quantityEntry.Value.Quantity;
            if (qty == null)
                return;
            qty.DisplayValue = value;
            SelectAll();
        }

        protected override async void OnWindowVisibilityChanged([GeneratedEnum] ViewStates visibility)
        {
            base.OnWindowVisibilityChanged(visibility);
            if (visibility == ViewStates.Visible)
            {
                await Task.Delay(100); //Wait for possible other visibility check, that can change visibility
                // After the delay the view's own visibility is read again, and the system keyboard
                // is hidden only if the view is still visible.
                if (Visibility == ViewStates.Visible)
                    HideSoftInput();
            }
        }

        private void KeyConfirmAction()
        {
            // Raises the entry's Completed, reselects the text for the next value, and tells the
            // picker that a hardware value was entered.
            entry.SendCompleted();
            SelectAll();
            numericPicker?.NotifyHwKeyboardNewValueEntered();
        }

        private void KeyEscapeAction()
        {
            // Discards typed edits by restoring the quantity's display text; a null quantity
            // leaves the field empty.
            Text = quantityEntry.Value.Quantity?.DisplayText;
            SelectAll();
        }

        private void KeyDownAction()
        {
            quantityEntry.Value.DecrementQuantity();
            SelectAll();
            numericPicker?.NotifyHwKeyboardNewValueEntered();
        }

        private void KeyUpAction()
        {
            quantityEntry.Value.IncrementQuantity();
            SelectAll();
            numericPicker?.NotifyHwKeyboardNewValueEntered();
        }

        public override void SelectAll()
        {
            base.SelectAll();
            // Mirrors the native full selection onto the MAUI entry, using length 0 for null text.
            entry.CursorPosition = 0;
            entry.SelectionLength   = entry.Text?.Length ?? 0;
        }

        private void CommitAndFocusNext()
        {
            // Focus moves to the next edit text if one is found. Otherwise, clearing focus hides
            // the keyboard through OnFocusChange.
            View? nextView = FocusSearchNextElement();
            if (nextView != null)
                nextView.RequestFocus();
            else
                ClearFocus();
        }

        private View? FocusSearchNextElement()
        {
            // Views that are not edit texts, such as labels, are skipped by up to 20 extra hops.
            // Each hop tries forward search and then downward search, and a hop that finds nothing
            // ends with null.
            View? tmp = FocusSearch(FocusSearchDirection.Forward);
            if (tmp == null)
                return null;
            AppCompatEditText? editText = tmp as AppCompatEditText;
            for (int i = 0; i < 20 && editText == null; i++)
            {
                View? directTarget = tmp.FocusSearch(FocusSearchDirection.Forward);
                View? backTarget   = tmp.FocusSearch(FocusSearchDirection.Down);
                tmp      = directTarget ?? backTarget;
                if (tmp == null)
                    return null;
                editText = tmp as AppCompatEditText;
            }

            // If no edit text turned up within the hop limit, or the search came back to this
            // field, a plain forward search from the last view decides.
            if (editText == null || editText == this)
                return tmp.FocusSearch(FocusSearchDirection.Forward);
            if (editText == this)
                return null;
            return editText;
        }

        private void OnFocusChange(object? sender, FocusChangeEventArgs e)
        {
            // Gaining focus on a disabled entry falls to the else branch and hides the keyboard.
            // The picker needs a non-null quantity; otherwise InvalidOperationException is thrown.
            if (e.HasFocus && entry.IsEnabled)
            {
                HideSoftInput();
                numericPicker?.InitPicker(quantityEntry.Value.Quantity ?? throw new InvalidOperationException("QuantityEntry.Quantity is null"));
                numericKeyboard!.ShowKeyboard(this);
                
                SelectAll();
                // Each focus gain subscribes and each loss unsubscribes, so the back handler is
                // active only while this field has focus.
                ONavigationPage.BackButtonPressing += SystemBackButtonPressing;
                ScrollEntryIntoView();
            }
            else
            { 
               ONavigationPage.BackButtonPressing -= SystemBackButtonPressing;
                numericKeyboard?.HideKeyboard();
            }
        }

        private async void ScrollEntryIntoView()
        {
            Microsoft.Maui.Controls.ScrollView? scrollViewer = entry.GetParentOrDefault<Microsoft.Maui.Controls.ScrollView>();
            if (scrollViewer == null)
                return;
            await Task.Delay(150);
            using Android.Graphics.Rect rootBounds = new();
            using Android.Graphics.Rect editTextBounds = new();
            GetRootView().GetGlobalVisibleRect(rootBounds);
            GetGlobalVisibleRect(editTextBounds);
            double density   = DeviceDisplay.MainDisplayInfo.Density;
            // Bounds are in pixels, and the lowest usable line is the content bottom minus the
            // keyboard height minus 100 units scaled by density. With density 2, bottom 1600 and
            // keyboard 600, that line is 800. A field ending at 900 gives diff (800 − 900) / 2 =
            // −50, so the view scrolls 50 units further.
            double viewBottom = rootBounds.Bottom - numericKeyboard!.Height - 100 * density;
            if (viewBottom < editTextBounds.Bottom)
            {
                double diff = (viewBottom - editTextBounds.Bottom) / density;
                await scrollViewer.ScrollToAsync(0, scrollViewer.ScrollY - diff, true);
            }
        }

        /// <summary>
        /// While subscribed, a back press only drops focus, which hides the keyboard, and cancels
        /// the navigation.
        /// </summary>
        private void SystemBackButtonPressing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            ClearFocus();
            e.Cancel = true;
        }

        private void HideSoftInput()
        {
            ((InputMethodManager)Context.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(WindowToken, 0);
        }

        /// <summary>
        /// Returns the current activity's content view (android.R.id.content), where the custom
        /// keyboard is attached.
        /// </summary>
        private static ViewGroup GetRootView()
        {
            return (ViewGroup)Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.Window.DecorView.FindViewById(Android.Resource.Id.Content);
        }
    }
}

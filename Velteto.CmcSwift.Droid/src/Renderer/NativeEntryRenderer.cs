/*
 * Android entry renderer with two behaviours chosen by ClassId. Numeric entries suppress the
 * system keyboard and share one custom keyboard view added to the activity's root layout. The
 * renderer receives that keyboard's keys through IKeyboardParent and edits text, moves the cursor
 * or changes the parent QuantityEntry directly. Other entries use the system keyboard, move focus
 * on Next and report focus changes to their parent TextEntry. Hardware keys are mapped to the same
 * escape, confirm and up/down actions, and most of these actions finish by selecting all text so
 * the next key replaces the value.
 */
#region

using System;
using System.Globalization;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EditorActionEventArgs = Android.Widget.TextView.EditorActionEventArgs;

#endregion

namespace Velteto.CmcSwift.Droid.Renderer
{
    /// <summary>
    /// Receiver for keys tapped on the custom keyboard, registered with it when a numeric entry
    /// shows the keyboard.
    /// </summary>
    public interface IKeyboardParent
    {
        void KeyboardActionKeyPressed(KeyboardKey key);
    }

    public class NativeEntryRenderer : EntryRenderer, IKeyboardParent, global::Android.Views.View.IOnKeyListener
    {
        private const string numericClassId = "EntryNumeric";
        /// <summary>
        /// Static, so it is shared by every entry. A focus gain in any text entry resets it and
        /// cancels another entry's pending keyboard close.
        /// </summary>
        private static bool isNativeKeyboardClosing;
        private readonly Context context;
        private readonly IDevicePresentationService presentationService;
        /// <summary>
        /// Found among, or added to, the root layout's children, so all numeric entries on a screen
        /// reuse one keyboard view.
        /// </summary>
        private CustomKeyboard customKeyboard;

        public NativeEntryRenderer(Context context)
            : base(context)
        {
            this.context = context;
            this.presentationService = DependencyService.Resolve<IDevicePresentationService>();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (this.Element is not CustomEntry customEntry)
            {
                return;
            }

            // Kept false while native setup runs and set true only when this method finishes.
            customEntry.IsInitialized = false;

            base.OnElementChanged(e);

            // Replaces the EditText's default background drawable, removing the native underline.
            this.Control.SetBackgroundColor(global::Android.Graphics.Color.Transparent);

            if (e.NewElement != null)
            {
                this.EditText.HorizontalScrollBarEnabled = false;
            }

            // NoExtractUi stops the IME from opening its full-screen editing UI, for example in
            // landscape.
            this.Control.ImeOptions = (ImeAction)ImeFlags.NoExtractUi;

            if (this.Element.ClassId == numericClassId)
            {
                if (e.NewElement != null)
                {
                    // Reuses or adds the keyboard view now, while it stays hidden. ShowKeyboard
                    // shows it later, on focus.
                    this.CreateHiddenCustomKeyboard();
                    this.EditText.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
                    this.EditText.HorizontalScrollBarEnabled = false;
                    this.EditText.SetPadding(0, 0, 7, 0);
                    this.EditText.InputType = InputTypes.ClassText;
                    this.EditText.SetTextIsSelectable(true);
                    this.EditText.SetSelectAllOnFocus(true);
                    this.EditText.FocusChange += this.NumericEntryFocusChange;
                    this.EditText.Touch += this.NumericEntryTouch;
                    this.EditText.SetOnKeyListener(this);
                    // The system keyboard stays closed on focus; input comes from the custom
                    // keyboard or a hardware keyboard.
                    this.EditText.ShowSoftInputOnFocus = false;
                }

                if (e.OldElement != null)
                {
                    this.EditText.FocusChange -= this.NumericEntryFocusChange;
                    this.EditText.Touch -= this.NumericEntryTouch;
                }
            }
            else
            {
                this.EditText.InputType = InputTypes.ClassText;
                this.EditText.SetOnEditorActionListener(this);
                this.EditText.EditorAction += this.TextEntryEditorAction;
                this.EditText.FocusChange += this.TextEntryFocusChange;
                // Overrides the NoExtractUi option set above for text entries, so the IME shows a
                // Next action.
                this.EditText.ImeOptions = (ImeAction)ImeFlags.NavigateNext;

                if (e.OldElement != null)
                {
                    this.EditText.EditorAction -= this.TextEntryEditorAction;
                    this.EditText.FocusChange -= this.TextEntryFocusChange;
                }
            }

            customEntry.IsInitialized = true;
        }

        /// <summary>
        /// Every handled key returns true for both down and up, but its action runs only when the
        /// event is not an up, so each press acts once. Keys not listed return false and get the
        /// default handling.
        /// </summary>
        public bool OnKey(global::Android.Views.View v, Keycode keyCode, KeyEvent e)
        {
            if (e == null)
            {
                return false;
            }

            if (e.KeyCode == Keycode.Escape)
            {
                if (e.Action == KeyEventActions.Up)
                {
                    return true;
                }

                this.KeyEscapeAction();
                return true;
            }

            if (e.KeyCode == Keycode.Enter || (int)e.KeyCode == 160)
            {
                if (e.Action == KeyEventActions.Up)
                {
                    return true;
                }

                this.KeyConfirmAction();
                return true;
            }

            if (e.KeyCode == Keycode.DpadUp || e.KeyCode == Keycode.VolumeUp || e.KeyCode == Keycode.PageUp)
            {
                if (e.Action == KeyEventActions.Up)
                {
                    return true;
                }

                this.KeyUpAction();
                return true;
            }

            if (e.KeyCode == Keycode.DpadDown || e.KeyCode == Keycode.VolumeDown || e.KeyCode == Keycode.PageDown)
            {
                if (e.Action == KeyEventActions.Up)
                {
                    return true;
                }

                this.KeyDownAction();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keys other than Next, Confirm and Close edit Element.Text at Element.CursorPosition and
        /// then move the cursor. Backspace with no selection removes the character before the
        /// cursor: "123" with the cursor at 2 becomes "13" with the cursor at 1. Backspace with the
        /// cursor at 0 and no selection does nothing.
        /// </summary>
        public void KeyboardActionKeyPressed(KeyboardKey key)
        {
            if (key == KeyboardKeys.KeyNext)
            {
                this.CommitAndFocusNext();
            }
            else if (key == KeyboardKeys.KeyConfirm)
            {
                this.KeyConfirmAction();
            }
            else if (key == KeyboardKeys.KeyClose)
            {
                this.EditText.ClearFocus();
            }
            else
            {
                var cp = this.Element.CursorPosition;
                var txt = this.Element.Text;

                if (key == KeyboardKeys.KeyBackspace && txt.Length > 0 && cp > 0 && this.Element.SelectionLength == 0)
                {
                    var str = txt.Remove(cp - 1, 1);
                    this.EditText.Text = str;
                    this.Element.CursorPosition = cp - 1;
                }
                else if (key == KeyboardKeys.KeyBackspace && this.Element.SelectionLength > 0)
                {
                    // The selection is taken to start at the cursor, so SelectionLength characters
                    // are removed from there.
                    var str = txt.Remove(cp, this.Element.SelectionLength);
                    this.EditText.Text = str;
                    this.Element.CursorPosition = cp;
                    this.Element.SelectionLength = 0;
                }
                else if (key != KeyboardKeys.KeyBackspace || cp != 0)
                {
                    if (key == KeyboardKeys.KeyUp)
                    {
                        this.KeyUpAction();
                    }
                    else if (key == KeyboardKeys.KeyDown)
                    {
                        this.KeyDownAction();
                    }
                    else if (key == KeyboardKeys.KeyEsc)
                    {
                        this.KeyEscapeAction();
                    }
                    else
                    {
                        if (this.Element.SelectionLength > 0)
                        {
                            txt = txt.Remove(cp, this.EditText.SelectionEnd - this.EditText.SelectionStart);
                        }

                        // A key with a null value inserts nothing but still rewrites the text.
                        var str = txt.Insert(cp, key.Value ?? "");
                        this.EditText.Text = str;

                        // When the field was empty and the key inserts a two-character value
                        // starting with "0", the cursor goes to the end (2). Otherwise it advances
                        // by one only if the text grew: "12" with the cursor at 1 and key "5"
                        // gives "152" with the cursor at 2.
                        if (txt.Length == 0 && str.Length == 2 && str.StartsWith("0", true, CultureInfo.CurrentCulture))
                        {
                            this.Element.CursorPosition = str.Length;
                        }
                        else
                        {
                            this.Element.CursorPosition = txt.Length < str.Length ? cp + 1 : cp;
                        }
                    }
                }
            }
        }

        protected override void OnWindowVisibilityChanged(ViewStates visibility)
        {
            base.OnWindowVisibilityChanged(visibility);
            // Dropping focus here runs the focus-change handlers, which hide whichever keyboard
            // was open.
            this.EditText.ClearFocus();
        }

        /// <summary>
        /// Restores the text to the parent QuantityEntry's current display text, discarding the
        /// edit.
        /// </summary>
        private void KeyEscapeAction()
        {
            var param = VisualTreeHelper.GetParent<QuantityEntry>(this.Element);
            this.EditText.Text = param.Quantity?.DisplayText;
            this.SelectAll();
        }

        private void KeyConfirmAction()
        {
            ((IEntryController)this.Element).SendCompleted();
            this.SelectAll();
        }

        private void KeyDownAction()
        {
            var param = VisualTreeHelper.GetParent<QuantityEntry>(this.Element);
            param.DecrementQuantity();
            this.SelectAll();
        }

        private void KeyUpAction()
        {
            var param = VisualTreeHelper.GetParent<QuantityEntry>(this.Element);
            param.IncrementQuantity();
            this.SelectAll();
        }

        /// <summary>
        /// Called after most actions, so the whole value is selected and the next key replaces it.
        /// </summary>
        private void SelectAll()
        {
            this.Element.CursorPosition = 0;
            this.Element.SelectionLength = this.Element.Text.Length;
        }

        /// <summary>
        /// Used by the custom keyboard's Next key. The system keyboard is opened only when the next
        /// field is an EditText that shows it on focus; with no next field, focus is cleared.
        /// </summary>
        private void CommitAndFocusNext()
        {
            var searchNext = this.FocusSearchNextElement();
            if (searchNext != null)
            {
                _ = searchNext.RequestFocus();
                if (searchNext is EditText editText && editText.ShowSoftInputOnFocus)
                {
                    var inputMethodManager = (InputMethodManager)this.context.GetSystemService(Context.InputMethodService);
                    _ = inputMethodManager.ShowSoftInput(editText, ShowFlags.Implicit);
                }
            }
            else
            {
                this.EditText.ClearFocus();
            }
        }

        /// <summary>
        /// On Next, a following non-numeric entry is focused at once. Any other target first gets
        /// the system keyboard closed, and 350 ms pass before it is focused. Done and Go clear
        /// focus and close the keyboard.
        /// </summary>
        private async void TextEntryEditorAction(object sender, EditorActionEventArgs e)
        {
            if (e.ActionId == ImeAction.Next)
            {
                var formsNextSearch = this.FocusSearchNextElement();
                if (formsNextSearch != null)
                {
                    if (formsNextSearch.Parent is EntryRenderer entryRenderer && entryRenderer.Element.ClassId != numericClassId)
                    {
                        _ = formsNextSearch.RequestFocus();
                        return;
                    }

                    this.EditText.ClearFocus();
                    this.CloseNativeKeyboard();
                    await Task.Delay(350);
                    _ = formsNextSearch.RequestFocus();
                }
            }

            if (e.ActionId == ImeAction.Done || e.ActionId == ImeAction.Go)
            {
                // https://stackoverflow.com/questions/33470518/imeoptions-go-vs-search-vs-send
                this.EditText.ClearFocus();
                this.CloseNativeKeyboard();
            }
        }

        /// <summary>
        /// Losing focus raises the static flag and notifies the TextEntry. The system keyboard is
        /// closed after 50 ms only if no focus change reset the flag in the meantime. When focus
        /// moves from one text entry to another, the keyboard stays open.
        /// </summary>
        private async void TextEntryFocusChange(object sender, FocusChangeEventArgs e)
        {
            var textEntry = VisualTreeHelper.GetParent<TextEntry>(this.Element);

            if (e.HasFocus == false)
            {
                isNativeKeyboardClosing = true;

                textEntry.EntryUnfocused();

                await Task.Delay(50);
                if (isNativeKeyboardClosing)
                {
                    this.CloseNativeKeyboard();
                }
            }
            else
            {
                textEntry.EntryFocused();
            }

            isNativeKeyboardClosing = false;
        }

        /// <summary>
        /// While focused, the entry listens to the QuantityEntry's TextChanging so value changes
        /// from the control are written into the field. On focus loss the custom keyboard is hidden
        /// and unregistered, and a height of 0 is reported to the presentation service.
        /// </summary>
        private void NumericEntryFocusChange(object sender, FocusChangeEventArgs e)
        {
            var editText = this.EditText;
            // Makes sure the text is not null before it is read for selection.
            editText.Text ??= "";

            var param = VisualTreeHelper.GetParent<QuantityEntry>(this.Element);


            if (e.HasFocus)
            {
                this.ShowKeyboard();

                param.FocusEntry();

                ((IQuantityController)param).TextChanging += this.EntryTextChanging;

                // This is the trick allowing to select all content of Entry when Entry Focused (by tap or by navigation)
                this.Control.SetSelection(0, this.Control.Text.Length);
            }
            else
            {
                ((IQuantityController)param).TextChanging -= this.EntryTextChanging;

                this.customKeyboard?.HideKeyboardAndUnregister();
                param.UnfocusEntry();

                this.presentationService.KeyboardStateChanging(0);
            }
        }

        /// <summary>
        /// Takes over the change: the new text goes straight into the native field and is fully
        /// selected.
        /// </summary>
        private void EntryTextChanging(object sender, TextChangingEventArgs e)
        {
            e.Handled = true;
            this.EditText.Text = e.NewText;
            this.SelectAll();
        }

        /// <summary>
        /// Searches forward from the control for the next FormsEditText. If the first result is not
        /// one, up to 20 further steps follow the forward result, or the downward one when forward
        /// finds nothing. Returns null as soon as a step finds no view.
        /// </summary>
        private global::Android.Views.View FocusSearchNextElement()
        {
            FormsEditText nextFormsElement = null;

            var currentView = this.Control.FocusSearch(FocusSearchDirection.Forward);

            if (currentView == null)
            {
                return null;                
            }

            if (currentView is FormsEditText currentFormsView)
            {
                nextFormsElement = currentFormsView;
            }

           
            for (var i = 0; i < 20 && nextFormsElement == null; i++)
            {
                var nextView = currentView.FocusSearch(FocusSearchDirection.Forward);
                var downView = currentView.FocusSearch(FocusSearchDirection.Down);
                currentView = nextView ?? downView;

                if (currentView == null)
                {
                    return null;
                }

                if (currentView is FormsEditText nextFormsEditText)
                {
                    nextFormsElement = nextFormsEditText;
                }
            }
           
            // When no edit field was reached, or the search came back to this control, the forward
            // neighbour of the last visited view is returned instead.
            if (nextFormsElement is null || nextFormsElement == this.Control)
            {
                return currentView.FocusSearch(FocusSearchDirection.Forward);
            }

            return nextFormsElement;
        }

        /// <summary>
        /// Keeps the system keyboard closed on touch and forwards the event to the EditText so it
        /// still handles cursor placement and selection.
        /// </summary>
        private void NumericEntryTouch(object sender, TouchEventArgs e)
        {
            this.CloseNativeKeyboard();
            _ = this.EditText.OnTouchEvent(e.Event);
        }

        /// <summary>
        /// The first child of the current activity's content view, which is where the custom
        /// keyboard view is looked up and added.
        /// </summary>
        private static ViewGroup GetRootView()
        {
            var currentActivity = MainActivity.Current;
            var view = currentActivity.Window.DecorView.FindViewById(global::Android.Resource.Id.Content);
            var root = (ViewGroup)((ViewGroup)view).GetChildAt(0);
            return root;
        }

        private void CreateHiddenCustomKeyboard()
        {
            var root = GetRootView();
            var childCount = root.ChildCount;
            for (var i = 0; i < childCount && this.customKeyboard == null; i++)
            {
                var child = root.GetChildAt(i);
                if (child is not CustomKeyboard keyboardView)
                {
                    continue;
                }

                this.customKeyboard = keyboardView;
            }

            if (this.customKeyboard == null)
            {
                this.customKeyboard = new CustomKeyboard(this.context);
                // Full width, wrapping its own height, and aligned to the bottom of the root.
                var rootParams = new global::Android.Widget.RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                rootParams.AddRule(LayoutRules.AlignParentBottom);
                root.AddView(this.customKeyboard, rootParams);
            }
        }

        /// <summary>
        /// Does nothing while a hardware keyboard is attached. Otherwise it registers this renderer
        /// for key callbacks, shows the custom keyboard and waits 150 ms. Then, inside a
        /// ScrollView, it scrolls so the field's bottom sits at least 80 dp above the keyboard.
        /// </summary>
        private async void ShowKeyboard()
        {
            if (this.Resources.Configuration.HardKeyboardHidden == HardKeyboardHidden.No)
            {
                return;
            }

            this.customKeyboard.RegisterKeyboardParent(this);

            // Reports the keyboard's height plus 3 to the presentation service; the value 0
            // reports it closed.
            this.presentationService.KeyboardStateChanging(CustomKeyboard.KeyboardHeight + 3);
            this.customKeyboard.ShowKeyboard();

            await Task.Delay(150);

            var scrollView = VisualTreeHelper.GetParentOrDefault<Xamarin.Forms.ScrollView>(this.Element);
            if (scrollView == null)
            {
                return;
            }

            var fakePixels = 80 * DeviceDisplay.MainDisplayInfo.Density;
            using var rootBounds = new Rect();
            using var editTextBounds = new Rect();
            var root = GetRootView();

            _ = root.GetGlobalVisibleRect(rootBounds);
            _ = this.EditText.GetGlobalVisibleRect(editTextBounds);

            // Example at density 2.5: a root bottom of 2000, a keyboard of 600 and fakePixels of
            // 200 give 1200. A field bottom of 1500 gives (1200 − 1500) / 2.5 = −120, so the
            // scroll target is ScrollY + 120.
            var requiredBottomPosition = rootBounds.Bottom - this.customKeyboard.Height - fakePixels;
            if (requiredBottomPosition < editTextBounds.Bottom)
            {
                var positionToScroll = (requiredBottomPosition - editTextBounds.Bottom) / DeviceDisplay.MainDisplayInfo.Density;
                await scrollView.ScrollToAsync(0, scrollView.ScrollY - positionToScroll, true);
            }
        }

        /// <summary>
        /// Hides the system soft keyboard for this EditText's window.
        /// </summary>
        private void CloseNativeKeyboard()
        {
            var inputMethodManager = (InputMethodManager)this.context.GetSystemService(Context.InputMethodService);
            _ = inputMethodManager.HideSoftInputFromWindow(this.EditText.WindowToken, HideSoftInputFlags.None);
        }
    }
}

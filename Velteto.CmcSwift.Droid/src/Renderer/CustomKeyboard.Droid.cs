/*
 * Builds a numeric on-screen keyboard as a view. SetupVeltetoKeyboard lays out digit, comma, minus
 * and navigation keys as absolutely positioned buttons inside one RelativeLayout, sized from a 170
 * dp height and the screen width. Each button's click comes back to OnClick, which maps the
 * button's Tag to a keyboard key and passes it to the parent registered through
 * RegisterKeyboardParent; with no parent, clicks are dropped. ShowKeyboard and
 * HideKeyboardAndUnregister slide the view in and out and share the isKeyboardClosing flag, so a
 * show that arrives within the 50 ms hide delay cancels the hide. A configuration change rebuilds
 * the whole layout, and KeyButton gives each key its own pressed background.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Velteto.CmcSwift.Presentation.Controls;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Velteto.CmcSwift.Droid.Renderer
{
    /// <summary>
    /// Acts as the click listener of every key button it creates, so all key presses end up in
    /// OnClick.
    /// </summary>
    public class CustomKeyboard : GridLayout, View.IOnClickListener
    {
        private readonly Context context;
        /// <summary>
        /// Receives key presses. It is null until RegisterKeyboardParent is called and is set back
        /// to null at the start of HideKeyboardAndUnregister; OnClick ignores clicks while it is
        /// null.
        /// </summary>
        private IKeyboardParent? keyboardParent;
        /// <summary>
        /// Holds all key buttons; it is created in SetupVeltetoKeyboard and is the only child added
        /// to this grid.
        /// </summary>
        private RelativeLayout? rootRelativeLayout;
        /// <summary>
        /// True only from the start of HideKeyboardAndUnregister to the end of its delay, unless
        /// ShowKeyboard resets it first, which cancels the pending hide.
        /// </summary>
        private bool isKeyboardClosing = false;

        private readonly Android.Graphics.Color backgroundColor = Android.Graphics.Color.ParseColor("#ff22272e"); // darker gray, probably easiest to apply as background
        private readonly Android.Graphics.Color backgroundPressedColor = Android.Graphics.Color.ParseColor("#ff3c4550"); // slightly lighter gray, background for pressed digits
        private readonly Android.Graphics.Color backgroundLightGray = Android.Graphics.Color.ParseColor("#ff576373"); // medium light gray, user for "Next", Del)
        private readonly Android.Graphics.Color backgroundLightGrayPressed = Android.Graphics.Color.ParseColor("#ff728195"); // same but slightly lighter
        /// <summary>
        /// By value this equals backgroundPressedColor, and its pressed variant equals
        /// backgroundLightGray.
        /// </summary>
        private readonly Android.Graphics.Color backgroundDarkGray = Android.Graphics.Color.ParseColor("#ff3c4550"); // used for the right column
        private readonly Android.Graphics.Color backgroundDarkGrayPressed = Android.Graphics.Color.ParseColor("#ff576373"); // and again, slightly lighter

        // Embedded Keyboard height 170
        private const double keyboardHeight = 170;

        /// <summary>
        /// Initializes the Velteto Keyboard
        /// </summary>
        /// <param name="context">Android Context</param>
        public CustomKeyboard(Context context) : base(context)
        {
            this.context = context;
            this.SetupVeltetoKeyboard();
        }

        /// <summary>
        /// Height in dp; SetupVeltetoKeyboard multiplies it by the display density to get pixels.
        /// </summary>
        public static double KeyboardHeight => CustomKeyboard.keyboardHeight;

        // Device direction changed, reorder the keys => recreate the keyboard completely
        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // SetupVeltetoKeyboard always sets the view to Gone, so the visibility from before the
            // rebuild is saved here and restored afterwards.
            var previousVisibility = this.Visibility;
            if (this.rootRelativeLayout != null)
            {
                // Removes the old root layout and its buttons, so the rebuilt layout is not added
                // beside them.
                this.RemoveAllViews();
                this.rootRelativeLayout = null;
            }

            this.SetupVeltetoKeyboard();
            this.Visibility = previousVisibility;
        }

        public void RegisterKeyboardParent(IKeyboardParent newKeyboardParent)
        {
            this.keyboardParent = newKeyboardParent;
        }

        // Hides the keyboard and also unregisters the parent
        // The keyboard does not show unless parent registers itself with the keyboard
        public async void HideKeyboardAndUnregister()
        {
            isKeyboardClosing = true;
            // The parent is dropped at once, so keys tapped during the delay or the slide-out no
            // longer reach it.
            keyboardParent = null;

            // During this wait a ShowKeyboard call sets isKeyboardClosing back to false, and the
            // check below then leaves the keyboard visible.
            await Task.Delay(50);
            if (isKeyboardClosing && this.Visibility != ViewStates.Gone)
            {
                this.Animation = AnimationUtils.LoadAnimation(context, Resource.Animation.slide_bottom_down);
                this.Visibility = ViewStates.Gone;
            }

            // Reset in every case, so a later ShowKeyboard takes its normal animated path.
            isKeyboardClosing = false;
        }

        #region Click Listeners

        public void OnClick(View view)
        {
            // Only buttons from CreateButton carry a Tag; any other view is ignored.
            if (view?.Tag == null)
            {
                return;
            }

            // The Tag is the key Id stored in CreateButton, turned back into the key through
            // KeyboardKeys.GetKey.
            var keyboardKeyId = (int)view.Tag;
            var keyboardKey = KeyboardKeys.GetKey(keyboardKeyId);
            if (this.keyboardParent != null)
            {
                this.keyboardParent.KeyboardActionKeyPressed(keyboardKey);
            }
        }

        #endregion

        /// <summary>
        /// Shows the keyboard, as animation whatever is in the parent is shifted upwards to not be hidden behind the keyboard
        /// </summary>
        public void ShowKeyboard()
        {
            // A hide is still pending. Setting Visible is enough here, no slide-up animation runs,
            // and the flag reset below makes the pending hide skip.
            if (this.isKeyboardClosing)
            {
                this.Visibility = ViewStates.Visible;
            }
            else if (this.Visibility == ViewStates.Gone)
            {
                // Slides in only when coming from Gone; a keyboard that is already visible is left
                // as it is.
                this.Animation = AnimationUtils.LoadAnimation(context, Resource.Animation.slide_bottom_up);
                this.Enabled = true;
                this.Visibility = ViewStates.Visible;
            }

            isKeyboardClosing = false;
        }

        /// <summary>
        /// Creates the keyboard layout and adds it to the parent layout.
        /// </summary>
        private void SetupVeltetoKeyboard()
        {
            this.rootRelativeLayout = new RelativeLayout(this.context);
            // Starts hidden; ShowKeyboard makes it visible, and OnConfigurationChanged restores
            // the previous state after a rebuild.
            this.Visibility = ViewStates.Gone;
            this.rootRelativeLayout.Clickable = true;

            // The chained assignments make both the root layout and this view non-focusable.
            this.rootRelativeLayout.Focusable = Focusable = false;
            this.rootRelativeLayout.FocusableInTouchMode = FocusableInTouchMode = false;

            this.SetBackgroundColor(this.backgroundColor);

            var displayMetrics = new DisplayMetrics();
            MainActivity.Current.WindowManager!.DefaultDisplay!.GetMetrics(displayMetrics);

            // Density converts dp to pixels: at a density of 2.75 the height is 170 × 2.75 = 467.5
            // px, so each of the four rows is 116.875 px tall.
            var scale = DeviceDisplay.MainDisplayInfo.Density;
            var width = displayMetrics.WidthPixels;
            var totalHeight = CustomKeyboard.keyboardHeight * scale;
            const int margin = 10;
            const int yButtonCount = 4;
            const int xButtonCount = 5;

            var keyHeight = totalHeight / yButtonCount;
            var maximumKeyWidth = 130 * scale;
            // Each of the five columns is at most 130 dp wide and is otherwise a fifth of the
            // screen width, integer-divided. At density 2.75 and 1080 px width, min(357.5, 216) =
            // 216, so the keys fill the width; at 2400 px, min(357.5, 480) = 357.5, for a 1787.5
            // px block.
            var keyWidth = Math.Min(maximumKeyWidth, width / xButtonCount);
            var keyboardTotalWidth = keyWidth * xButtonCount;

            // Centres the key block horizontally: a 1787.5 px block on a 2400 px screen starts at
            // 306.25 px, and a 1080 px screen with 216 px keys gives 0.
            var frameStartXOffset = (width - keyboardTotalWidth) / 2;

            this.rootRelativeLayout.SetMinimumWidth(width);
            this.rootRelativeLayout.SetMinimumHeight((int)totalHeight + margin);

            double keyWidthFirstColumn = frameStartXOffset;
            double keyWidthSecondColumn = keyWidthFirstColumn + keyWidth;
            double keyWidthThirdColumn = keyWidthSecondColumn + keyWidth;
            double keyWidthFourthColumn = keyWidthThirdColumn + keyWidth;
            double keyWidthFifthColumn = keyWidthFourthColumn + keyWidth;

            // Rows start 5 px below the top edge, and each following row is one key height lower.
            double keyHeightFirstRow = 5;
            double keyHeightSecondRow = keyHeightFirstRow + keyHeight;
            double keyHeightThirdRow = keyHeightSecondRow + keyHeight;
            double keyHeightFourthRow = keyHeightThirdRow + keyHeight;

            // Inset in raw pixels, not scaled by density, that leaves gaps around the third-column
            // keys and the right-hand keys.
            const int margin2 = 6;

            // Keys.Key7 and Keys.Key8 are rectangles (one position occupied)
            this.AddKeyButton(KeyboardKeys.Key7, keyWidthFirstColumn, keyHeightFirstRow, keyWidth, keyHeight);
            // The first two columns get no inset, so their keys touch and form one block.
            // Third-column keys are moved down by margin2, made margin2 narrower and 2 × margin2
            // shorter, which leaves a gap on their right, top and bottom.
            this.AddKeyButton(KeyboardKeys.Key8, keyWidthSecondColumn, keyHeightFirstRow, keyWidth, keyHeight);

            // while Keys.Key9 has its own cell only
            this.AddKeyButton(KeyboardKeys.Key9, keyWidthThirdColumn, keyHeightFirstRow + margin2, keyWidth - margin2, keyHeight - margin2 * 2);

            // Keys4 & Keys5, Keys6 Button
            this.AddKeyButton(KeyboardKeys.Key4, keyWidthFirstColumn, keyHeightSecondRow, keyWidth, keyHeight);
            this.AddKeyButton(KeyboardKeys.Key5, keyWidthSecondColumn, keyHeightSecondRow, keyWidth, keyHeight);
            this.AddKeyButton(KeyboardKeys.Key6, keyWidthThirdColumn, keyHeightSecondRow + margin2, keyWidth - margin2, keyHeight - margin2 * 2);

            // Keys1 & Keys2, Keys3 Button
            this.AddKeyButton(KeyboardKeys.Key1, keyWidthFirstColumn, keyHeightThirdRow, keyWidth, keyHeight);
            this.AddKeyButton(KeyboardKeys.Key2, keyWidthSecondColumn, keyHeightThirdRow, keyWidth, keyHeight);
            this.AddKeyButton(KeyboardKeys.Key3, keyWidthThirdColumn, keyHeightThirdRow + margin2, keyWidth - margin2, keyHeight - margin2 * 2);

            // Keys0, Comma and Minus Button
            this.AddKeyButton(KeyboardKeys.Key0, keyWidthFirstColumn, keyHeightFourthRow, keyWidth, keyHeight);
            this.AddKeyButton(KeyboardKeys.KeyComma, keyWidthSecondColumn, keyHeightFourthRow, keyWidth, keyHeight);
            // In the two right columns each key is inset by margin2 on all sides. Confirm is given
            // 2 × keyHeight, so it covers the third and fourth rows of column four.
            this.AddKeyButton(KeyboardKeys.KeyMinus, keyWidthThirdColumn, keyHeightFourthRow + margin2, keyWidth - margin2, keyHeight - margin2 * 2);

            // ESC button
            this.AddKeyButton(KeyboardKeys.KeyEsc, keyWidthFourthColumn + margin2, keyHeightFirstRow + margin2, keyWidth - margin2 * 2, keyHeight - margin2 * 2, "", this.backgroundDarkGray, this.backgroundDarkGrayPressed, 16);

            // backspace
            this.AddKeyButton(KeyboardKeys.KeyBackspace, keyWidthFifthColumn + margin2, keyHeightFirstRow + margin2, keyWidth - margin2 * 2, keyHeight - margin2 * 2, "\xE964", this.backgroundDarkGray, this.backgroundDarkGrayPressed, 30);

            // Next button
            this.AddKeyButton(KeyboardKeys.KeyNext, keyWidthFourthColumn + margin2, keyHeightSecondRow + margin2, keyWidth - margin2 * 2, keyHeight - margin2 * 2, "\xE968", this.backgroundLightGray, this.backgroundLightGrayPressed);

            // Up button
            this.AddKeyButton(KeyboardKeys.KeyUp, keyWidthFifthColumn + margin2, keyHeightSecondRow + margin2, keyWidth - margin2 * 2, keyHeight - margin2 * 2, "\xE967", this.backgroundDarkGray, this.backgroundDarkGrayPressed);

            // Down button
            this.AddKeyButton(KeyboardKeys.KeyDown, keyWidthFifthColumn + margin2, keyHeightThirdRow + margin2, keyWidth - margin2 * 2, keyHeight - margin2 * 2, "\xE953", this.backgroundDarkGray, this.backgroundDarkGrayPressed);

            // Confirm Button
            this.AddKeyButton(KeyboardKeys.KeyConfirm, keyWidthFourthColumn + margin2, keyHeightThirdRow + margin2, keyWidth - margin2 * 2, keyHeight * 2 - margin2 * 2, "\xE969", this.backgroundLightGray, this.backgroundLightGrayPressed);

            // Close Button
            this.AddKeyButton(KeyboardKeys.KeyClose, keyWidthFifthColumn + margin2, keyHeightFourthRow + margin2, keyWidth - margin2 * 2, keyHeight - margin2 * 2, "\xE96A", this.backgroundDarkGray, this.backgroundDarkGrayPressed);

            // Added only after every button is in place; the root layout is the single child of
            // this view.
            this.AddView(this.rootRelativeLayout);
        }

        /// <summary>
        /// Displays a button with the specified key. It automatically creates a background and adds a click event to write the value into the input.
        /// </summary>
        /// <param name="key">Key-Button to show</param>
        /// <param name="x">Left coordinates on the keyboards view grid</param>
        /// <param name="y">Top coordinates on the keyboards view grid</param>
        /// <param name="width">Button width in INSP</param>
        /// <param name="height">Button height in INSP</param>
        private void AddKeyButton(KeyboardKey key, double x, double y, double width, double height, string? fontIconKey = "",
            Android.Graphics.Color? actualColor = null, Android.Graphics.Color? actualPressedColor = null, float? customFontSize = null)
        {
            // CreateButton already sets the button's width and height; the layout parameters below
            // set its size and position again in whole pixels.
            var keyButton = this.CreateButton(key, height, width, fontIconKey, actualColor, actualPressedColor, customFontSize);
            keyButton.Gravity = GravityFlags.Center;
            keyButton.SetPadding(0, 0, 0, 0);
            // Left and top margins in a RelativeLayout act as absolute coordinates. The double
            // values are truncated, so 357.5 px becomes 357.
            var lp = new RelativeLayout.LayoutParams((int)width, (int)height)
            {
                LeftMargin = (int)x,
                TopMargin = (int)y
            };
            // rootRelativeLayout is set by SetupVeltetoKeyboard, the only caller, before any key
            // is added.
            this.rootRelativeLayout!.AddView(keyButton, lp);
        }

        /// <summary>
        /// Creates a button and adds styles to it
        /// </summary>
        /// <param name="key">Key that contains title, type and action name</param>
        /// <param name="height">Button height in INSP</param>
        /// <param name="width">Button width in INSP</param>
        /// <returns>Stylized Android button</returns>
        private Android.Widget.Button CreateButton(KeyboardKey key, double height, double width = 0, string? fontIconKey = "",
            Android.Graphics.Color? actualColor = null, Android.Graphics.Color? actualPressedColor = null, float? customFontSize = null)
        {
            var keyValue = key.DisplayName;
            // Keys given no colours get a transparent background over the keyboard's dark gray and
            // backgroundPressedColor while pressed. This is the case for all digit, comma and
            // minus keys.
            var keyButton = new KeyButton(this.context, actualColor ?? Android.Graphics.Color.Transparent, actualPressedColor ?? backgroundPressedColor)
            {
                // Create the button
                // Attach click listener to button
                // CustomKeyboard.Id is the value on which NumberPinView is bound
                Tag = key.Id,
                Focusable = false,
                ContentDescription = key.Value ?? string.Format(CultureInfo.InvariantCulture, "{0}", key.Id),
                HorizontalScrollBarEnabled = false,
                VerticalScrollBarEnabled = false
            };

            // 22 sp unless a size is passed, as it is for Esc (16) and backspace (30).
            keyButton.SetTextSize(ComplexUnitType.Sp, customFontSize ?? 22);
            keyButton.SetTextColor(Android.Graphics.Color.White);
           
            // A width of 0 or less leaves the width unset.
            if (width > 0)
            {
                keyButton.SetWidth((int)width);
            }
            keyButton.SetHeight((int)height);

            keyButton.SetOnClickListener(this);

            // A non-empty fontIconKey shows that glyph in the icon font. Otherwise the key's
            // DisplayName is shown in Roboto, which is what Esc gets, because it passes no icon
            // key.
            if (!string.IsNullOrEmpty(fontIconKey))
            {
                // The typeface is loaded from the app's assets again for every button.
                keyButton.Typeface = Typeface.CreateFromAsset(this.Context!.Assets, "VELTETOUIIcons.otf");
                keyButton.SetText(fontIconKey, TextView.BufferType.Normal);
                keyButton.SetTextSize(ComplexUnitType.Sp, customFontSize ?? 22);
            }
            else
            {
                keyButton.Typeface = Typeface.CreateFromAsset(this.Context!.Assets, "Roboto-Regular.ttf");
                keyButton.SetText(keyValue, TextView.BufferType.Normal);
            }

            return keyButton;
        }
    }

    /// <summary>
    /// A button that draws its own rounded background and swaps it on touch instead of using the
    /// platform's pressed state.
    /// </summary>
    internal sealed class KeyButton : Button
    {
        private readonly Android.Graphics.Drawables.GradientDrawable backgroundShape;
        private readonly Android.Graphics.Drawables.GradientDrawable backgroundPressedShape;

        public KeyButton(Context context, Android.Graphics.Color background, Android.Graphics.Color pressedBackground) : base(context)
        {
            this.backgroundShape = new Android.Graphics.Drawables.GradientDrawable();
            // Both shapes use a 10 px corner radius; only their colours differ.
            this.backgroundShape.SetCornerRadius(10);
            this.backgroundShape.SetColor(background.ToArgb());

            this.backgroundPressedShape = new Android.Graphics.Drawables.GradientDrawable();
            this.backgroundPressedShape.SetCornerRadius(10);
            this.backgroundPressedShape.SetColor(pressedBackground.ToArgb());
            this.Background = this.backgroundShape;
        }

        public override bool OnTouchEvent(MotionEvent? e)
        {
            // Down shows the pressed shape. Up, Cancel and any other action except Move restore
            // the normal one, so sliding a finger keeps the pressed look.
            if (e != null && e.Action == MotionEventActions.Down)
            {
                this.Background = this.backgroundPressedShape; // pressed state
            }
            else if (e != null && e.Action != MotionEventActions.Move)
            {
                this.Background = this.backgroundShape; // other state
            }

            // The base handler still runs, so the click reaches CustomKeyboard.OnClick.
            return base.OnTouchEvent(e);
        }
    }
}

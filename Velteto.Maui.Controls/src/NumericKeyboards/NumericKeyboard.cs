/*
 * Draws an on-screen numeric keypad as a view group and forwards key presses to whichever parent
 * is attached. ShowKeyboard rebuilds the layout, attaches the parent, slides the pad in and
 * publishes its height through NumericKeyboardSystem. HideKeyboard detaches the parent, publishes
 * it as hidden, then slides the pad out after a short delay unless a new ShowKeyboard has arrived
 * in between, which lets focus move between parents without the pad leaving. Subclasses can add
 * height, build extra UI, run code on show and filter touches.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Microsoft.Maui.Devices;
using Microsoft.Maui.Platform;

namespace Velteto.Maui.Controls.NumericKeyboards;

internal class NumericKeyboard : RelativeLayout, View.IOnClickListener, View.IOnTouchListener
{
    /// <summary>
    /// Heights are in device-independent units and are multiplied by display density when the
    /// layout is built.
    /// </summary>
    protected const double KeyboardHeightDP = 170;
    protected const double BottomPaddingDP = 4;
    protected static readonly Color backgroundColor = OColors.Slate10.ToPlatform();
    private static readonly Color backgroundPressedColor = OColors.Slate25.ToPlatform();
    private static readonly Color backgroundLightGray = OColors.Slate40.ToPlatform();
    private static readonly Color backgroundLightGrayPressed = OColors.Slate55.ToPlatform();
    private static readonly Color backgroundDarkGray = OColors.Slate25.ToPlatform();
    private static readonly Color backgroundDarkGrayPressed = OColors.Slate40.ToPlatform();
    /// <summary>
    /// Set by HideKeyboard and cleared by ShowKeyboard, so a show that arrives during the hide
    /// delay cancels the slide-out.
    /// </summary>
    private bool isKeyboardClosing = false;

    public NumericKeyboard(Context context) : base(context) =>
        CustomAccessibilityDelegate.Apply(this, "VeltetoNumericKeyboard");

    protected IKeyboardParent KeyboardParent { get; private set; }

    protected RelativeLayout RootLayout { get; private set; }

    protected RelativeLayout KeyboardLayout { get; private set; }

    /// <summary>
    /// Subclasses can raise this to reserve space above the keys; it sets the root height and the
    /// published visibility height.
    /// </summary>
    protected virtual double FullHeightDP => KeyboardHeightDP;

    protected int RootHeight { get; private set; }

    protected int RootWidth { get; private set; }

    protected override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
    {
        base.OnConfigurationChanged(newConfig);
        // CreateKeyboardUI always sets the view to Gone, so visibility is captured first and
        // restored after the rebuild.
        var wasVisible = Visibility is ViewStates.Visible;
        if (RootLayout is not null)
        {
            RemoveAllViews();
            RootLayout = null;
            KeyboardLayout = null;
        }
        CreateKeyboardUI();
        if (wasVisible)
            Visibility = ViewStates.Visible;
    }

    public void ShowKeyboard(IKeyboardParent newKeyboardParent)
    {
        RemoveAllViewsInLayout();
        CreateKeyboardUI();
        // The parent is assigned after the rebuild, so key clicks reach the new parent only once
        // the new buttons exist.
        KeyboardParent = newKeyboardParent;

        // Do not closed or not visible switching (Next/Prev-Parent)
        if (isKeyboardClosing)
            Visibility = ViewStates.Visible;

        else if (Visibility is ViewStates.Gone)
        {
            // CreateKeyboardUI has just left the view Gone, so unless a hide is still pending this
            // branch runs and the pad slides in.
            Animation = AnimationUtils.LoadAnimation(Context, Resource.Animation.abc_slide_in_bottom);
            Enabled = true;
            Visibility = ViewStates.Visible;
        }

        // Clearing the flag here makes a pending HideKeyboard skip its slide-out.
        isKeyboardClosing = false;
        KeyboardLayout.TranslationX = 0;

        ShowKeyboardCore();
        NumericKeyboardSystem.Visibility = new NumericKeyboardVisibility(true, FullHeightDP);
    }

    protected virtual void ShowKeyboardCore() { }

    public async void HideKeyboard()
    {
        isKeyboardClosing = true;
        KeyboardParent = null;
        NumericKeyboardSystem.Visibility = new NumericKeyboardVisibility(false, 0);

        // This short wait gives a following ShowKeyboard the chance to clear isKeyboardClosing
        // before the pad is hidden.
        await Task.Delay(5);

        if (isKeyboardClosing && Visibility is not ViewStates.Gone)
        {
            Animation = AnimationUtils.LoadAnimation(Context, Resource.Animation.abc_slide_out_bottom);
            Visibility = ViewStates.Gone;
        }
        isKeyboardClosing = false;
    }

    public void OnClick(View v)
    {
        // Only key buttons carry a key; clicks from other views are ignored, as are clicks while
        // no parent is attached.
        if (v is not KeyButton keyButton)
            return;

        KeyboardParent?.KeyboardActionKeyPressed(keyButton.Key);
    }

    /// <summary>
    /// Returning false lets touches go on to normal click handling.
    /// </summary>
    public virtual bool OnTouch(View v, MotionEvent e) => false;

    protected void CreateKeyboardUI() => CreateKeyboardUI(DeviceDisplay.MainDisplayInfo.Density);

    protected virtual void CreateKeyboardUI(double density)
    {
        // The pad starts hidden on every rebuild; callers decide when it becomes visible.
        Visibility = ViewStates.Gone;
        SetBackgroundColor(backgroundColor);
        Focusable = false;
        FocusableInTouchMode = false;

        RootLayout = new RelativeLayout(Context)
        {
            Clickable = false,
            Focusable = false,
            FocusableInTouchMode = false,
        };
        KeyboardLayout = new RelativeLayout(Context)
        {
            Clickable = false,
            Focusable = false,
            FocusableInTouchMode = false,
        };

        var drawable = new GradientDrawable();
        drawable.SetColor(backgroundColor.ToArgb());
        KeyboardLayout.Background = drawable;

        var displayMetrics = new DisplayMetrics();
        try
        {
            // Pixel sizes come from the full physical display, while heights come from the density
            // argument.
            Display.GetRealMetrics(displayMetrics);

            RootWidth = displayMetrics.WidthPixels;
            var RootPaddingWidth = (int)((KeyboardHeightDP - BottomPaddingDP) * density);
            RootHeight = (int)(FullHeightDP * density);

            // Columns
            var columns = 5;
            // Rows
            var rows = 4;
            // Elementhoehe
            var elementHeight = (int)(RootPaddingWidth / (float)rows);
            // Elementbreite
            var elementWidth = (int)Math.Min(130 * density, RootWidth / columns);
            //  Breite Tastatur
            var KeyboardLayoutWidth = elementWidth * columns;
            // Position horizontal
            var leftOffset = (int)((RootWidth - KeyboardLayoutWidth) / 2f);

            // Root und KeyboardLayout setzen
            RootLayout.SetMinimumWidth(RootWidth);
            // Example at density 2 on a 1080 pixel wide display: the key area is (170 - 4) * 2 =
            // 332, each row 332 / 4 = 83, each column min(260, 1080 / 5 = 216) = 216, and the
            // offset 0. On a 2400 pixel display the column is 260, the grid is 1300 wide and it
            // starts at (2400 - 1300) / 2 = 550.
            RootLayout.SetMinimumHeight(RootHeight);
            KeyboardLayout.SetMinimumWidth(RootWidth);
            KeyboardLayout.SetMinimumHeight((int)(KeyboardHeightDP * density));
            KeyboardLayout.SetVerticalGravity(GravityFlags.Top);

            // Globale Oberfläche
            var x1 = leftOffset;
            // Column edges step by one key width from the centring offset, so the five columns sit
            // side by side.
            var x2 = x1 + elementWidth;
            var x3 = x2 + elementWidth;
            var x4 = x3 + elementWidth;
            var x5 = x4 + elementWidth;

            // Rows start 5 pixels below the top edge and step by one key height; at row height 83
            // the rows begin at 5, 88, 171 and 254.
            var y1 = 5;
            var y2 = y1 + elementHeight;
            var y3 = y2 + elementHeight;
            var y4 = y3 + elementHeight;

            // When the design changes (margin and keys!) the touch on ButtonKeys needs to be adjusted. Margin is calculated in (k_margin * 2f)
            var k_margin = (int)(3 * density);

            // First Column
            AddKeyButton(NumericKeyboardKeys.Key7, x1, y1, elementWidth, elementHeight);
            // Digits fill the first three columns as a 7-8-9 / 4-5-6 / 1-2-3 grid, with 0, the
            // decimal separator and the minus sign on the bottom row.
            AddKeyButton(NumericKeyboardKeys.Key8, x2, y1, elementWidth, elementHeight);
            AddKeyButton(NumericKeyboardKeys.Key9, x3, y1, elementWidth, elementHeight);

            AddKeyButton(NumericKeyboardKeys.Key4, x1, y2, elementWidth, elementHeight);
            AddKeyButton(NumericKeyboardKeys.Key5, x2, y2, elementWidth, elementHeight);
            AddKeyButton(NumericKeyboardKeys.Key6, x3, y2, elementWidth, elementHeight);

            AddKeyButton(NumericKeyboardKeys.Key1, x1, y3, elementWidth, elementHeight, customFontSize: 22);
            AddKeyButton(NumericKeyboardKeys.Key2, x2, y3, elementWidth, elementHeight, customFontSize: 22);
            AddKeyButton(NumericKeyboardKeys.Key3, x3, y3, elementWidth, elementHeight, customFontSize: 22);

            AddKeyButton(NumericKeyboardKeys.Key0, x1, y4, elementWidth, elementHeight, customFontSize: 22);
            AddKeyButton(NumericKeyboardKeys.KeyComma, x2, y4, elementWidth, elementHeight, customFontSize: 22);
            AddKeyButton(NumericKeyboardKeys.KeyMinus, x3, y4, elementWidth, elementHeight, customFontSize: 22);

            // Second Column
            AddKeyButton(NumericKeyboardKeys.KeyEsc, x4 + k_margin, y1 + k_margin, elementWidth - k_margin * 2, elementHeight - k_margin * 2, actualColor: backgroundDarkGray, actualPressedColor: backgroundDarkGrayPressed, customFontSize: 16);
            // Action keys are inset by k_margin on every side, so at density 2 a 216 by 83 cell
            // becomes a 204 by 71 key starting 6 pixels in, leaving visible gaps between them.
            AddKeyButton(NumericKeyboardKeys.KeyBackspace, x5 + k_margin, y1 + k_margin, elementWidth - k_margin * 2, elementHeight - k_margin * 2, "\uE90E", backgroundDarkGray, backgroundDarkGrayPressed, 40);

            // Third Column
            AddKeyButton(NumericKeyboardKeys.KeyNext, x4 + k_margin, y2 + k_margin, elementWidth - k_margin * 2, elementHeight - k_margin * 2, "\uE911", backgroundLightGray, backgroundLightGrayPressed, 40);
            AddKeyButton(NumericKeyboardKeys.KeyUp, x5 + k_margin, y2 + k_margin, elementWidth - k_margin * 2, elementHeight - k_margin * 2, "\uE913", backgroundDarkGray, backgroundDarkGrayPressed, 40);

            AddKeyButton(NumericKeyboardKeys.KeyDown, x5 + k_margin, y3 + k_margin, elementWidth - k_margin * 2, elementHeight - k_margin * 2, "\uE912", backgroundDarkGray, backgroundDarkGrayPressed, 40);
            // Confirm spans two rows, from row three into the cell below it in column four: 83 * 2
            // - 12 = 154 pixels high at density 2.
            AddKeyButton(NumericKeyboardKeys.KeyConfirm, x4 + k_margin, y3 + k_margin, elementWidth - k_margin * 2, elementHeight * 2 - k_margin * 2, "\uE90F", backgroundLightGray, backgroundLightGrayPressed, 40);

            AddKeyButton(NumericKeyboardKeys.KeyClose, x5 + k_margin, y4 + k_margin, elementWidth - k_margin * 2, elementHeight - k_margin * 2, "\uE910", backgroundDarkGray, backgroundDarkGrayPressed, 40);

            // LayoutObjekte zum Root hinzufuegen
            RootLayout.AddView(KeyboardLayout);

            // TouchFilter
            KeyboardLayout.SetOnTouchListener(this);
            // The layouts share the same listener as the buttons, so a subclass overriding OnTouch
            // sees touches on the background too.
            RootLayout.SetOnTouchListener(this);

            // Virtuelle Elements sind von Hoehe und breite der Root
            RootLayout.Measure(Width, Height);

            // The pad's Y is the display height minus the measured root height minus the two
            // insets read here; on Android 30 and later the insets ignore whether the bars are
            // currently visible.
            var insets = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.Window.DecorView.RootWindowInsets;
            // Oberer Header (Batterie anzeige)
            float topInset = OperatingSystem.IsAndroidVersionAtLeast(30) ? insets.GetInsetsIgnoringVisibility(WindowInsets.Type.NavigationBars()).Bottom : insets.StableInsetTop;
            // Unterer Navigationsbalken
            float bottomInset = OperatingSystem.IsAndroidVersionAtLeast(30) ? insets.GetInsetsIgnoringVisibility(WindowInsets.Type.SystemBars()).Top : insets.StableInsetBottom;

            // Eintragen
            Y = (float)(DeviceDisplay.MainDisplayInfo.Height - RootLayout.MeasuredHeight - topInset - bottomInset);
            // The root is added last, after all keys are in place and its position is set.
            AddView(RootLayout);
        }
        finally { displayMetrics?.Dispose(); }
    }

    private void AddKeyButton(KeyboardKey key, int x, int y, int width, int height, string fontIconKey = "", Color? actualColor = null, Color? actualPressedColor = null, int? customFontSize = null)
    {
        // Each key is placed with absolute left and top margins inside the keyboard layout, not
        // with relative rules.
        var button = CreateButton(key, height, width, fontIconKey, actualColor, actualPressedColor, customFontSize);
        button.Gravity = GravityFlags.Center;
        button.SetPadding(0, 0, 0, 0);
        // Layout parameters repeat the width and height so the layout gives each key exactly its
        // cell size.
        KeyboardLayout.AddView(button, new RelativeLayout.LayoutParams(width, height)
        {
            LeftMargin = x,
            TopMargin = y
        });
    }

    /// <summary>
    /// Keys without explicit colours get a transparent background and the shared pressed colour.
    /// </summary>
    private Button CreateButton(KeyboardKey key, int height, int width = 0, string fontIconKey = "", Color? actualColor = null, Color? actualPressedColor = null, int? customFontSize = null)
    {
        // DisplayText
        var keyText = key.DisplayText;

        // Button
        var numButton = new KeyButton(Context, key, actualColor ?? Color.Transparent, actualPressedColor ?? backgroundPressedColor)
        {
            Focusable = false,
            HorizontalScrollBarEnabled = false,
            VerticalScrollBarEnabled = false,
        };

        // Schrift an Button anpassen
        numButton.SetAutoSizeTextTypeUniformWithConfiguration(10, customFontSize ?? 22, 1, 2);
        // Schriftfarbe
        numButton.SetTextColor(Color.White);

        // Groesse
        if (width > 0)
            numButton.SetWidth(width);

        // Touches go through OnTouch first; clicks then reach OnClick, which forwards the key to
        // the parent.
        numButton.SetHeight(height);
        // OnClick
        numButton.SetOnClickListener(this);
        // OnTouch
        numButton.SetOnTouchListener(this);

        // Wenn Keyboard Symbol, Icon-Schrift benutzen
        if (!string.IsNullOrEmpty(fontIconKey))
        {
            // A non-empty icon string replaces the key's display text and switches to the icon
            // font; keys with no icon, such as Esc, show their DisplayText in Roboto.
            numButton.Typeface = Typeface.CreateFromAsset(Context.Assets, OFonts.IconsFileName);
            numButton.SetText(fontIconKey, TextView.BufferType.Normal);
        }
        // Sonst Roboto Schrift nutzen
        else
        {
            numButton.Typeface = Typeface.CreateFromAsset(Context.Assets, OFonts.RobotoRegularFileName);
            numButton.SetText(keyText, TextView.BufferType.Normal);
        }

        return numButton;
    }
}

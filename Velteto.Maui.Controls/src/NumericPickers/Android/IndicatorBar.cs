/*
 * Draws two small round dots, coloured active or inactive, and lets callers switch which one is
 * highlighted. The constructor sizes both dots from the display density and keeps their
 * GradientDrawable backgrounds, so SetIndicatorActive can recolour them later without rebuilding
 * any views.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;
using Color = Android.Graphics.Color;

namespace Velteto.Maui.Controls.NumericPickers.Android;

internal class IndicatorBar : RelativeLayout
{
    private static readonly Color indicatorActive = OColors.FrenchBlue60.ToPlatform();
    private static readonly Color indicatorInactive = OColors.Slate40.ToPlatform();

    private readonly GradientDrawable indicatorKeyboard;
    private readonly GradientDrawable indicatorPicker;

    public IndicatorBar(Context context, double indicatorSizeDP = 13)
        : base(context)
    {
        this.SetGravity(GravityFlags.Center);

        double density = DeviceDisplay.MainDisplayInfo.Density;
        // Half the requested DP size in pixels; for example, the default 13 at density 2 gives
        // (int)(6.5 * 2) = 13 px.
        int sizePX = (int)((indicatorSizeDP / 2) * density);
        // At density 2 with the default size this is (int)(26 + 8) = 34 px.
        int paddingPX = (int)((indicatorSizeDP * density) + 8);

        // indicator keyboard
        this.indicatorKeyboard = new GradientDrawable();
        this.indicatorKeyboard.SetColor(IndicatorBar.indicatorActive);
        // A radius as large as the side rounds the square fully into a circle.
        this.indicatorKeyboard.SetCornerRadius(sizePX);

        var boardIndicator = new RelativeLayout(context)
        {
            Background = this.indicatorKeyboard
        };

        // indicator picker
        this.indicatorPicker = new GradientDrawable();
        this.indicatorPicker.SetColor(IndicatorBar.indicatorInactive);
        this.indicatorPicker.SetCornerRadius(sizePX);

        var pickerIndicator = new RelativeLayout(context)
        {
            Background = this.indicatorPicker
        };

        // add to parent
        this.AddView(boardIndicator, new RelativeLayout.LayoutParams(sizePX, sizePX) { RightMargin = paddingPX });
        // The opposite margins push the two centred dots apart from each other.
        this.AddView(pickerIndicator, new RelativeLayout.LayoutParams(sizePX, sizePX) { LeftMargin = paddingPX });
    }

    public void SetIndicatorActive(int index)
    {
        // Any index other than 0 or 1 leaves both dots inactive.
        this.indicatorKeyboard.SetColor(index == 0 ? IndicatorBar.indicatorActive : IndicatorBar.indicatorInactive);
        this.indicatorPicker.SetColor(index == 1 ? IndicatorBar.indicatorActive : IndicatorBar.indicatorInactive);
    }
}

/*
 * Paints its whole area with a horizontal gradient from ColorStart at the left edge to ColorEnd at
 * the right, drawn on a SkiaSharp canvas view. Both colors are bindable properties that share one
 * change handler, which invalidates the surface so that the next paint uses the new colors.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public class LinearGradientBrush : SKCanvasView
    {
        public static readonly BindableProperty ColorStartProperty =
          BindableProperty.Create(nameof(ColorStart), typeof(Color), typeof(LinearGradientBrush),
            Color.HotPink, propertyChanged: OnColorChanged);

        public Color ColorStart
        {
            get { return (Color)GetValue(ColorStartProperty); }
            set { SetValue(ColorStartProperty, value); }
        }

        public static readonly BindableProperty ColorEndProperty =
            BindableProperty.Create(nameof(ColorEnd), typeof(Color), typeof(LinearGradientBrush),
            Color.GreenYellow, propertyChanged: OnColorChanged);

        public Color ColorEnd
        {
            get { return (Color)GetValue(ColorEndProperty); }
            set { SetValue(ColorEndProperty, value); }
        }

        /// <summary>
        /// InvalidateSurface asks for a repaint, which runs OnPaintSurface again with the current
        /// colors.
        /// </summary>
        private static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LinearGradientBrush)bindable).InvalidateSurface();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            // we get the current surface from the event args
            OnCanvasViewPaintSurface(e);
        }

        private void OnCanvasViewPaintSurface(SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            using SKPaint fillPaint = new SKPaint();
            // The rectangle covers the full surface in pixels from Info, not the view's size in
            // device-independent units.
            SKRect rectLandscape = new SKRect(0, 0, info.Width, info.Height);
            SKColor colorStart = ColorStart.ToSKColor();
            SKColor colorEnd = ColorEnd.ToSKColor();

            // Linear gradient
            fillPaint.Shader = SKShader.CreateLinearGradient(
                new SKPoint(rectLandscape.Left, rectLandscape.MidY),
                new SKPoint(rectLandscape.Right, rectLandscape.MidY),
                new SKColor[] { colorStart, colorEnd },
                new float[] { 0, 1 },
                SKShaderTileMode.Clamp);
            canvas.DrawRect(rectLandscape, fillPaint);
        }
    }
}

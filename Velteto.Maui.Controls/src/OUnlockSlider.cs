/*
 * Draws a pill-shaped slide-to-unlock control on a GraphicsView and turns horizontal touch drags
 * into an unlock. The view's touch events feed the nested drawable, which keeps the drag offset
 * and asks for a redraw. Each Draw checks whether the knob has reached the end, and once it has,
 * Unlock sets IsUnlocked. The change handler for IsUnlocked redraws and calls SendClicked. Changes
 * to Text, IsEnabled and IsUnlocked all trigger a redraw.
 */
using Microsoft.Maui.Graphics;

namespace Velteto.Maui.Controls;

public class OUnlockSlider : OCommandView
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(
        nameof(Text),
        typeof(string),
        typeof(OUnlockSlider),
        null,
        BindingMode.OneWay,
        null,
        (b, _, _) => ((OUnlockSlider)b).OnTextChanged());

    /// <summary>
    /// Set to true by the drawable when a drag reaches the end; while it is true the knob is drawn
    /// at the far end.
    /// </summary>
    public static readonly BindableProperty IsUnlockedProperty = BindableProperty.Create(
        nameof(IsUnlocked),
        typeof(bool),
        typeof(OUnlockSlider),
        false,
        BindingMode.OneWay,
        null,
        (b, _, _) => ((OUnlockSlider)b).OnIsUnlockedChanged());

    private readonly UnlockSliderDrawable drawable;
    private readonly GraphicsView view;

    public OUnlockSlider()
    {
        view = new GraphicsView
               {
                   Drawable = drawable
               };

        drawable = new UnlockSliderDrawable(this);

        Content = view;

        // Assigned here because drawable is only created after the view, so the initializer above
        // sees null.
        view.Drawable = drawable;

        view.StartInteraction += GraphicsViewStartInteraction;
        view.DragInteraction += GraphicsViewDragInteraction;
        view.EndInteraction += GraphicsViewEndInteraction;
        view.CancelInteraction += GraphicsViewCancelInteraction;
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public bool IsUnlocked
    {
        get => (bool)GetValue(IsUnlockedProperty);
        set => SetValue(IsUnlockedProperty, value);
    }

    /// <inheritdoc />
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // A disabled slider draws only the background track, so toggling IsEnabled needs a redraw.
        if (propertyName == nameof(IsEnabled))
        {
            view.Invalidate();
        }
    }

    private void OnTextChanged()
    {
        view.Invalidate();
    }

    private void OnIsUnlockedChanged()
    {
        view.Invalidate();

        // Only a change to true fires SendClicked; resetting to false just redraws.
        if (IsUnlocked)
        {
            SendClicked();
        }
    }

    private void GraphicsViewCancelInteraction(object? sender, EventArgs e)
    {
        drawable.EndInteraction();
    }

    private void GraphicsViewDragInteraction(object? sender, TouchEventArgs e)
    {
        // Only the first touch is followed, and the drag is measured from where that touch began
        // anywhere in the view, not from the knob.
        drawable.DragInteraction(e.Touches[0]);
    }

    private void GraphicsViewEndInteraction(object? sender, TouchEventArgs e)
    {
        drawable.EndInteraction();
    }

    private void GraphicsViewStartInteraction(object? sender, TouchEventArgs e)
    {
        drawable.StartInteraction(e.Touches[0]);
    }

    private sealed class UnlockSliderDrawable : IDrawable
    {
        private static readonly PathF arrowNext = new PathF().MoveTo(-3, -8)
                                                             .LineTo(3, 0)
                                                             .LineTo(-3, 8);

        private readonly OUnlockSlider parent;
        /// <summary>
        /// Horizontal distance from the touch start to the latest touch point; 0 when idle.
        /// </summary>
        private float dragX;
        private float startX;

        public UnlockSliderDrawable(OUnlockSlider parent)
        {
            this.parent = parent;
        }

        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            var translate = new PointF(0, 0);

            try
            {
                canvas.FillColor = OColors.FrenchBlue15;
                // A corner radius of half the height gives fully rounded ends.
                canvas.FillRoundedRectangle(dirtyRect, dirtyRect.Center.Y);

                if (!parent.IsEnabled)
                {
                    return;
                }

                // Knob radius: half the height less a 3-unit margin.
                var space = dirtyRect.Center.Y - 3;
                var maxDrag = dirtyRect.Width - (6 + 2 * space);
                // Unlocks when the drag is within 5% of the width from the end, or past it. Example:
                // width 300, height 40 gives space 17 and maxDrag 260, so a drag of more than 245
                // unlocks.
                var isAlmostDone = maxDrag - dragX < dirtyRect.Width * 0.05;

                if (isAlmostDone)
                {
                    // This runs while drawing, so Unlock yields before it changes any state.
                    Unlock();
                }

                // Once unlocked, the knob stays at the end even after the touch is released.
                var drag = parent.IsUnlocked
                               ? maxDrag
                               : Math.Min(dragX, maxDrag);

                // Knob centre. With width 300, height 40 and no drag: 0 + 3 + 17 = 20.
                var pointerX = dirtyRect.Left + 3 + space + drag;

                if (drag != 0)
                {
                    canvas.SetFillPaint(new LinearGradientPaint
                                        {
                                            StartColor = OColors.FrenchBlue15,
                                            EndColor = OColors.Pomegranate35
                                        },
                                        dirtyRect);

                    // The gradient track runs from the left edge to the knob's far side, inset 3
                    // at the top and bottom.
                    canvas.FillRoundedRectangle(new RectF(0, 3, drag + 2 * space, dirtyRect.Height - 6),
                                                dirtyRect.Center.Y);

                    canvas.SetFillPaint(null, RectF.Zero);
                }

                // Further drawing uses the knob centre as origin; the offsets are tracked so the
                // finally block can undo them.
                Translate(pointerX, dirtyRect.Center.Y);

                canvas.FillColor = OColors.RubyRooster;
                canvas.FillCircle(0, 0, space);
                canvas.StrokeSize = 4;
                canvas.StrokeColor = Colors.White;
                canvas.DrawLine(0, -space / 2 - 1, 0, 0);
                canvas.DrawArc(-space / 2, -space / 2, space, space, 55, 125, true, false);

                // The arrows and the text are shown only while the slider is idle.
                if (drag == 0)
                {
                    canvas.StrokeSize = 2;
                    canvas.StrokeColor = OColors.Slate105;
                    canvas.StrokeLineJoin = LineJoin.Round;

                    var arrowX = space + 16;

                    Translate(arrowX + arrowNext.Bounds.Width / 2, 0);
                    canvas.DrawPath(arrowNext);

                    canvas.StrokeColor = OColors.Slate90;

                    Translate(arrowNext.Bounds.Width + 3, 0);
                    canvas.DrawPath(arrowNext);

                    canvas.StrokeColor = OColors.Slate70;

                    Translate(arrowNext.Bounds.Width + 3, 0);
                    canvas.DrawPath(arrowNext);

                    // Moves past the last arrow and back to the rect's vertical origin. At width
                    // 300 and height 40, the x offset goes 20, 56, 65, 74, then 93.
                    Translate(arrowNext.Bounds.Width / 2 + 16, -translate.Y);

                    canvas.FontSize = 16;
                    canvas.Font = Microsoft.Maui.Graphics.Font.Default;
                    canvas.FontColor = OColors.Slate70;

                    var text = dirtyRect.Offset(0, 3);
                    // In absolute terms, the text box runs from the current x offset to the width
                    // minus half the height, inset 3 vertically; for the example that is x 93 to
                    // 280, y 3 to 37.
                    var textZ = text.Intersect(dirtyRect.Offset(-translate.X - dirtyRect.Center.Y, -3));

                    canvas.DrawString(parent.Text,
                                      textZ,
                                      HorizontalAlignment.Center,
                                      VerticalAlignment.Center);
                }
            }
            finally
            {
                // Undoes every translation made, including after the early return, so the canvas
                // is left as it was.
                Translate(-translate.X, -translate.Y);
            }

            void Translate(float x, float y)
            {
                translate = translate.Offset(x, y);
                canvas.Translate(x, y);
            }
        }

        public void StartInteraction(PointF touch)
        {
            startX = touch.X;
            dragX = 0;
        }

        public void DragInteraction(PointF touch)
        {
            var oldDrag = dragX;
            dragX = touch.X - startX;

            // Skips the redraw when the touch moved only vertically.
            if (dragX == oldDrag)
            {
                return;
            }

            parent.view.Invalidate();
        }

        public void EndInteraction()
        {
            // The knob springs back to the start unless IsUnlocked already pins it at the end.
            startX = 0;
            dragX = 0;
            parent.view.Invalidate();
        }

        private async void Unlock()
        {
            parent.Focus();

            // Defers setting IsUnlocked, along with the redraw and SendClicked it triggers, until
            // the current Draw call has returned.
            await Task.Yield();

            parent.IsUnlocked = true;
        }
    }
}

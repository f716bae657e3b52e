/*
 * Draws one column of a number picker as a vertical wheel of text items, optionally bent onto a
 * cylinder, and turns drags and flings into a scroll offset that settles on item boundaries. Touch
 * handling and SetSelectedItemPosition change scrollOffsetY either directly or through the
 * Scroller. Run is posted on the main-thread Handler; each time it steps the Scroller, copies its
 * position into scrollOffsetY, redraws and reposts itself until the animation ends. The current
 * item is derived from selectedItemPosition plus scrollOffsetY in whole item heights, and the
 * listener hears about scrolling and, after a touch-started scroll settles, about the selection. A
 * listener must be set through Initialize before touch input, and OnSizeChanged must run before
 * drawing because it sets the item height.
 */
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Waf.Foundation;

namespace Velteto.Maui.Controls.NumericPickers.Android;

internal class NumericWheelPicker : View, Java.Lang.IRunnable {
    public const int ScrollStateIdle = 0;
    public const int ScrollStateDragging = 1;
    public const int ScrollStateScrolling = 2;

    /// <summary>
    /// Alignment codes read by UpdateItemTextAlign and ComputeDrawnCenter; any other value is
    /// treated as centred.
    /// </summary>
    public const int AlignCenter = 0;
    public const int AlignLeft = 1;
    public const int AlignRight = 2;

    /// <summary>
    /// Runs Run on the UI thread, so scroll steps and redraws happen on the thread that owns the
    /// view.
    /// </summary>
    private readonly Handler handler = new (Looper.MainLooper);
    private readonly Paint paint;
    private readonly Scroller scroller;
    private VelocityTracker? velocityTracker;

    /// <summary>
    /// Velocity in pixels per second. Below the minimum, a release snaps to the nearest item
    /// instead of flinging; the maximum caps the computed velocity.
    /// </summary>
    private readonly int minimumVelocity = 20;
    private readonly int maximumVelocity = 10000;
    private readonly int touchSlop = 8;

    /// <summary>
    /// True only while the scroll came from the user's finger; Run reports a selection only in that
    /// case, so programmatic moves stay silent.
    /// </summary>
    private bool isTouchTriggered;

    private IOnWheelPickerChangedListener? onWheelPickerChangedListener;

    /// <summary>
    /// rectDrawn is the padded content area; rectCurrentItem is the highlight band around the wheel
    /// centre, one item tall plus 10 pixels above and below.
    /// </summary>
    private readonly Rect rectDrawn;
    private readonly Rect rectCurrentItem;

    /// <summary>
    /// Camera produces the per-row X rotation and depth shift, which are combined into matrixRotate
    /// before each curved row is drawn.
    /// </summary>
    private readonly Camera camera;
    private readonly Matrix matrixRotate;
    private readonly Matrix matrixDepth;

    private List<string>? data;
    private int visibleItemCount;
    /// <summary>
    /// Rows drawn per frame: the visible rows plus one partly shown row at each end.
    /// </summary>
    private int drawnItemCount;
    private int halfDrawnItemCount;
    private int textMaxHeight;

    private readonly int itemTextSize;
    private readonly int itemSpace;
    private readonly int itemAlign;

    private int itemHeight;
    private int halfItemHeight;
    private int halfWheelHeight;

    private int selectedItemPosition;
    private int currentItemPosition;

    /// <summary>
    /// Bounds for scrollOffsetY: maxFlingY shows the first item and minFlingY the last.
    /// </summary>
    private int minFlingY;
    private int maxFlingY;

    private int wheelCenterX;
    private int wheelCenterY;
    private int drawnCenterX;
    private int drawnCenterY;

    /// <summary>
    /// Displacement of the wheel in pixels relative to selectedItemPosition; positive values move
    /// toward earlier items.
    /// </summary>
    private int scrollOffsetY;
    private int lastPointY;
    private int downPointY;

    private readonly bool hasCurtain;
    private readonly bool isCyclic;
    private readonly bool isCurved;

    private bool isClick;
    /// <summary>
    /// Set when a touch-down stops a running animation, so the release still snaps the wheel even
    /// after a tap, and Run reports no selection until then.
    /// </summary>
    private bool isForceFinishScroll;
    private readonly int columnIdx;

    /// <summary>
    /// Delay in milliseconds between Run steps: 32 after Activate, 350 otherwise. The Scroller is
    /// time-based, so this sets how often frames are taken, not how long the animation lasts.
    /// </summary>
    private long postDelayMillis = 350;

    /// <summary>
    /// Fixes the settings: nine visible items, no cycling, curtain and curved drawing on, centre
    /// alignment. Text size is 23 scaled by display density, and the monospace face gives digits
    /// equal widths.
    /// </summary>
    public NumericWheelPicker(global::Android.Content.Context context, NumberPickerColumn pickerColumn, int columnIdx) : base(context, null) {
        this.columnIdx = columnIdx;
        data = pickerColumn.PickerEntries.Select(x => x.ValueText).ToList();
        itemTextSize = 23;
        visibleItemCount = 9;
        selectedItemPosition = 0;
        itemSpace = 0;
        isCyclic = false;
        hasCurtain = true;
        isCurved = true;
        itemAlign = AlignCenter;
        UpdateVisibleItemCount();

        var density = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Density;
        paint = new Paint(PaintFlags.AntiAlias | PaintFlags.Dither | PaintFlags.LinearText) {
            TextSize = itemTextSize * (float)density,
            ElegantTextHeight = false
        };


        paint.SetTypeface(Typeface.Monospace);

        UpdateItemTextAlign();
        ComputeTextSize();

        scroller = new Scroller(Context);
        var configuration = ViewConfiguration.Get(Context);
        // Replaces the default slop of 8 with the platform's density-scaled value.
        touchSlop = configuration.ScaledTouchSlop;

        rectDrawn = new Rect();
        rectCurrentItem = new Rect();
        camera = new Camera();
        matrixRotate = new Matrix();
        matrixDepth = new Matrix();
    }

    public int CurrentItemPosition => currentItemPosition;

    /// <summary>
    /// One animation step. The position is refreshed from the last offset first, then a finished
    /// touch-started scroll is reported as a selection. ComputeScrollOffset returns true once more
    /// when the Scroller reaches its end, so the final offset is stored and one more run is posted;
    /// that run reports the selection and stops reposting.
    /// </summary>
    public void Run() {
        if (data == null || data.Count == 0) {
            return;
        }
        // Before layout there is no row height to map offsets to items.
        if (itemHeight == 0) {
            return;
        }

        UpdateCurrentItemPosition();

        if (scroller.IsFinished && !isForceFinishScroll && isTouchTriggered) {
            onWheelPickerChangedListener?.OnWheelItemSelected(columnIdx);
        }

        if (scroller.ComputeScrollOffset()) {
            onWheelPickerChangedListener?.OnWheelScrolling(columnIdx);
            scrollOffsetY = scroller.CurrY;
            PostInvalidate();
            handler.PostDelayed(this, postDelayMillis);
        }
    }

    /// <summary>
    /// Finds the single entry whose reference values contain displayValue and jumps there without
    /// animation. SingleOrDefault throws if several entries match, and a negative index is clamped
    /// to the first item by SetSelectedItemPosition.
    /// </summary>
    public void Initialize(double displayValue, NumberPickerColumn pickerColumn, IOnWheelPickerChangedListener listener) {
        postDelayMillis = 350;
        var entry = pickerColumn.PickerEntries.SingleOrDefault(x => x.ReferenceValues.Contains(displayValue));
        var idx = pickerColumn.PickerEntries.IndexOf(entry);
        SetOnWheelChangeListener(listener);
        SetSelectedItemPosition(idx, false);
    }

    public void Activate() => postDelayMillis = 32;

    /// <summary>
    /// With data cleared, any pending Run returns at its first check.
    /// </summary>
    public void Deactivate() {
        postDelayMillis = 350;
        data = null;
        onWheelPickerChangedListener = null;
    }

    /// <summary>
    /// Animated mode scrolls from the current item by whole items; for example, going from item 2
    /// to item 5 with 40-pixel rows scrolls by -120. If an animation is already running, the
    /// request becomes an immediate jump instead. Both paths clear isTouchTriggered, so no
    /// selection callback follows.
    /// </summary>
    public void SetSelectedItemPosition(int position, bool animated) {
        isTouchTriggered = false;
        if (animated && scroller.IsFinished) {
            int itemCount = data!.Count;
            int offset = position - currentItemPosition;
            if (offset == 0) {
                return;
            }

            // In cyclic mode the shorter way round is taken: with 10 items, an offset of 7 becomes
            // -3.
            if (isCyclic && Math.Abs(offset) > itemCount / 2) {
                offset += offset > 0 ? -itemCount : itemCount;
            }

            scroller.StartScroll(0, scrollOffsetY, 0, -offset * itemHeight);
            handler.Post(this);
        } else {
            if (!scroller.IsFinished) {
                scroller.AbortAnimation();
            }

            // Clamped to a valid index. The fling limits depend on selectedItemPosition, so they
            // are recomputed once the offset is reset to 0.
            position = Math.Min(position, data!.Count - 1);
            position = Math.Max(position, 0);
            selectedItemPosition = position;
            currentItemPosition = position;
            scrollOffsetY = 0;
            ComputeFlingLimitY();
            RequestLayout();
            Invalidate();
        }
    }

    public override bool OnTouchEvent(MotionEvent? e) {
        switch (e?.Action) {
            case MotionEventActions.Down:
                // The listener reports which column is already scrolling (-1 for none). A touch on
                // another column is refused, and returning false on Down means this view gets no
                // more events from that gesture.
                var idx = onWheelPickerChangedListener!.GetActualScrollingPickerColumn();
                if (idx != -1 && idx != columnIdx) {
                    return false;
                }
                isTouchTriggered = true;
                // Stops scrolling parents from taking over the vertical drag.
                Parent?.RequestDisallowInterceptTouchEvent(true);

                if (velocityTracker == null) {
                    velocityTracker = VelocityTracker.Obtain();
                } else {
                    velocityTracker.Clear();
                }

                velocityTracker.AddMovement(e);
                // A finger landing on a moving wheel stops it where it is.
                if (!scroller.IsFinished) {
                    scroller.AbortAnimation();
                    isForceFinishScroll = true;
                }
                downPointY = lastPointY = (int)e.GetY();
                break;

            case MotionEventActions.Move:
                // Movement within the touch slop of the down point counts as a tap and does not
                // scroll.
                if (Math.Abs(downPointY - e.GetY()) < touchSlop) {
                    isClick = true;
                    break;
                } else {
                    isClick = false;
                    if (!isTouchTriggered) {
                        return false;
                    }
                }

                velocityTracker!.AddMovement(e);
                if (onWheelPickerChangedListener != null) {
                    UpdateCurrentItemPosition();
                    onWheelPickerChangedListener.OnWheelScrolling(columnIdx);
                }

                var move = e.GetY() - lastPointY;
                // lastPointY is left unchanged here, so sub-pixel moves add up until they reach a
                // whole pixel.
                if (Math.Abs(move) < 1) {
                    break;
                }

                scrollOffsetY += (int)move;
                lastPointY = (int)e.GetY();
                Invalidate();
                break;

            case MotionEventActions.Up:
                if (velocityTracker == null) {
                    return false;
                }
                Parent?.RequestDisallowInterceptTouchEvent(false);
                // A tap on a resting wheel leaves it as it is; a tap that stopped an animation
                // still falls through so the wheel snaps onto an item.
                if (isClick && !isForceFinishScroll) {
                    break;
                }

                velocityTracker.AddMovement(e);
                // Velocity in pixels per second, capped at maximumVelocity.
                velocityTracker.ComputeCurrentVelocity(1000, maximumVelocity);

                isForceFinishScroll = false;
                var velocity = (int)velocityTracker.YVelocity;
                if (Math.Abs(velocity) > minimumVelocity) {
                    scroller.Fling(0, scrollOffsetY, 0, velocity, 0, 0, minFlingY, maxFlingY);
                    // Moves the fling's end point onto an item boundary, based on how far it lies
                    // past one.
                    scroller.FinalY += ComputeDistanceToEndPoint(scroller.FinalY % itemHeight);
                } else {
                    // Slow release: scroll only the distance to the nearest item boundary.
                    scroller.StartScroll(0, scrollOffsetY, 0, ComputeDistanceToEndPoint(scrollOffsetY % itemHeight));
                }

                // The limits are whole multiples of itemHeight, so clamping after snapping still
                // ends on a boundary.
                if (!isCyclic) {
                    if (scroller.FinalY > maxFlingY) {
                        scroller.FinalY = maxFlingY;
                    } else if (scroller.FinalY < minFlingY) {
                        scroller.FinalY = minFlingY;
                    }
                }

                handler.Post(this);

                if (velocityTracker != null) {
                    velocityTracker.Recycle();
                    velocityTracker = null;
                }
                break;

            case MotionEventActions.Cancel:
                Parent?.RequestDisallowInterceptTouchEvent(false);
                if (velocityTracker != null) {
                    velocityTracker.Recycle();
                    velocityTracker = null;
                }
                break;

            default:
                break;
        }
        return true;
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
        var modeWidth = MeasureSpec.GetMode(widthMeasureSpec);
        var modeHeight = MeasureSpec.GetMode(heightMeasureSpec);

        int sizeWidth = MeasureSpec.GetSize(widthMeasureSpec);
        var sizeHeight = MeasureSpec.GetSize(heightMeasureSpec);

        int resultWidth = sizeWidth;
        // Natural height is the stacked text height of the visible rows. A curved wheel shows a
        // half cylinder, whose height is its arc length times 2/π, so 900 pixels of text become
        // 572.
        int resultHeight = textMaxHeight * visibleItemCount + itemSpace * (visibleItemCount - 1);

        if (isCurved) {
            resultHeight = (int)(2 * resultHeight / Math.PI);
        }

        resultWidth += PaddingLeft + PaddingRight;
        resultHeight += PaddingTop + PaddingBottom;

        resultWidth = MeasureSize(modeWidth, sizeWidth, resultWidth);
        resultHeight = MeasureSize(modeHeight, sizeHeight, resultHeight);
        SetMeasuredDimension(resultWidth, resultHeight);
    }

    /// <summary>
    /// Computes the geometry in dependency order: centres first, then item height (content height
    /// divided by the visible count, e.g. 450 / 9 = 50), then the fling limits and highlight band
    /// that use it.
    /// </summary>
    protected override void OnSizeChanged(int w, int h, int oldw, int oldh) {
        rectDrawn.Set(PaddingLeft, PaddingTop, Width - PaddingRight, Height - PaddingBottom);

        wheelCenterX = rectDrawn.CenterX();
        wheelCenterY = rectDrawn.CenterY();

        ComputeDrawnCenter();

        halfWheelHeight = rectDrawn.Height() / 2;
        itemHeight = rectDrawn.Height() / visibleItemCount;
        halfItemHeight = itemHeight / 2;

        ComputeFlingLimitY();
        ComputeCurrentItemRect();
    }

    protected override void OnDraw(global::Android.Graphics.Canvas canvas) {
        if (data!.Count == 0 || canvas == null) {
            return;
        }
        // The offset in whole items picks the first index, halfDrawnItemCount rows above the
        // centre. With scrollOffsetY -120, 40-pixel rows and selected item 3, indices 1 through 11
        // are drawn and index 6 sits at the centre.
        int drawnDataStartPos = -scrollOffsetY / itemHeight - halfDrawnItemCount;
        var drawnDataPos = drawnDataStartPos + selectedItemPosition;
        var drawnOffsetPos = -halfDrawnItemCount;

        while (drawnDataPos < drawnDataStartPos + selectedItemPosition + drawnItemCount) {
            string data = "";
            // Indices outside the data draw an empty string, leaving blank rows past the ends.
            if (IsPosInRang(drawnDataPos)) {
                data = this.data[drawnDataPos];
            }

            // The part of the offset smaller than one row shifts every row smoothly between snap
            // positions.
            var mDrawnItemCenterY = drawnCenterY + (drawnOffsetPos * itemHeight) + scrollOffsetY % itemHeight;

            int space = 0;
            if (isCurved) {
                // delta is 1 at the centre and 0 at the top edge. The angle is (1 - delta) * 90,
                // positive above the centre and negative below, so a row halfway up tilts 45
                // degrees.
                var delta = (drawnCenterY - Math.Abs(drawnCenterY - mDrawnItemCenterY) - rectDrawn.Top) * 1f / (drawnCenterY - rectDrawn.Top);
                int factor = 0;

                if (mDrawnItemCenterY > drawnCenterY) {
                    factor = 1;
                } else if (mDrawnItemCenterY < drawnCenterY) {
                    factor = -1;
                }

                var degree = -(1 - delta) * 90 * factor;
                if (degree < -90) {
                    degree = -90;
                }

                if (degree > 90) {
                    degree = 90;
                }

                // On a cylinder of radius halfWheelHeight, a row at this angle appears sin(angle)
                // * radius from the centre and recedes radius * (1 - cos(angle)).
                space = ComputeSpace((int)degree);

                int x = wheelCenterX;
                switch (itemAlign) {
                    case AlignLeft:
                        x = rectDrawn.Left;
                        break;

                    case AlignRight:
                        x = rectDrawn.Right;
                        break;
                }

                int y = wheelCenterY - space;
                camera.Save();
                camera.RotateX((float)degree);
                camera.GetMatrix(matrixRotate);
                camera.Restore();
                // The pre and post translations make the rotation and depth pivot on the row's
                // point on the axis instead of the canvas origin.
                matrixRotate.PreTranslate(-x, -y);
                matrixRotate.PostTranslate(x, y);
                camera.Save();
                camera.Translate(0, 0, ComputeDepth((int)degree));
                camera.GetMatrix(matrixDepth);
                camera.Restore();
                matrixDepth.PreTranslate(-x, -y);
                matrixDepth.PostTranslate(x, y);
                matrixRotate.PostConcat(matrixDepth);
            }

            // Curved rows take their position from the projection rather than the flat row offset.
            var itemCenterY = isCurved ? drawnCenterY - space : mDrawnItemCenterY;

            if (hasCurtain) {
                paint.Color = Color.White;
                // A faint white fill marks the highlight band.
                paint.Alpha = 3;
                paint.SetStyle(Paint.Style.Fill);
                canvas.DrawRect(new Rect(rectCurrentItem.Left, rectCurrentItem.Top, rectCurrentItem.Right, rectCurrentItem.Bottom), paint);
            }

            paint.SetARGB(Color.White.A, Color.White.R, Color.White.G, Color.White.B);
            paint.SetStyle(Paint.Style.Fill);
            canvas.Save();

            if (isCurved) {
                canvas.Concat(matrixRotate);
            }

            // Text is drawn twice: first clipped to the centre band at full opacity, then whole at
            // alpha 80, so the centre row looks bright and the others dimmed.
            canvas.ClipRect(rectCurrentItem);
            canvas.DrawText(data, drawnCenterX, itemCenterY, paint);
            canvas.Restore();
            canvas.Save();
            paint.SetARGB(Color.White.A, Color.White.R, Color.White.G, Color.White.B);
            paint.Alpha = 80;
            paint.SetStyle(Paint.Style.Fill);

            if (isCurved) {
                canvas.Concat(matrixRotate);
            }

            canvas.DrawText(data, drawnCenterX, itemCenterY, paint);
            canvas.Restore();
            drawnDataPos++;
            drawnOffsetPos++;
        }
    }

    /// <summary>
    /// Requires at least two rows and forces an odd count so one row sits exactly at the centre; 9
    /// stays 9, giving 11 drawn rows with 5 on each side.
    /// </summary>
    private void UpdateVisibleItemCount() {
        if (visibleItemCount < 2) {
            throw new ArgumentException("WheelPicker's visible item count can not be less than 2!");
        }
        if (visibleItemCount % 2 == 0) {
            visibleItemCount++;
        }
        drawnItemCount = visibleItemCount + 2;
        halfDrawnItemCount = drawnItemCount / 2;
    }

    private void ComputeTextSize() {
        Paint.FontMetrics metrics = paint.GetFontMetrics();
        // Full font height, used by OnMeasure as the row height.
        textMaxHeight = (int)(metrics.Bottom - metrics.Top);
    }

    private void UpdateItemTextAlign() => paint.TextAlign = itemAlign switch {
        AlignLeft => Paint.Align.Left,
        AlignRight => Paint.Align.Right,
        _ => Paint.Align.Center,
    };

    /// <summary>
    /// Exactly returns the parent's size, AtMost the smaller of wanted and allowed, and Unspecified
    /// the wanted size.
    /// </summary>
    private static int MeasureSize(MeasureSpecMode mode, int sizeExpect, int sizeActual) {
        if (mode == MeasureSpecMode.Exactly) {
            return sizeExpect;
        }

        var result = sizeActual;
        if (mode == MeasureSpecMode.AtMost) {
            result = Math.Min(result, sizeExpect);
        }

        return result;
    }

    private void ComputeDrawnCenter() {
        drawnCenterX = itemAlign switch {
            AlignLeft => rectDrawn.Left,
            AlignRight => rectDrawn.Right,
            _ => wheelCenterX,
        };

        // Ascent is negative and descent positive, so their mean is the glyphs' middle relative to
        // the baseline. Subtracting it centres the text vertically; ascent -30 and descent 8 put
        // the baseline 11 pixels below the centre.
        drawnCenterY = (int)(wheelCenterY - ((paint.Ascent() + paint.Descent()) / 2));
    }

    /// <summary>
    /// With 10 items, selected item 3 and 40-pixel rows, maxFlingY is 120 (item 0) and minFlingY is
    /// -240 (item 9).
    /// </summary>
    private void ComputeFlingLimitY() {
        var currentItemOffset = selectedItemPosition * itemHeight;
        minFlingY = isCyclic ? int.MinValue : -itemHeight * (data!.Count - 1) + currentItemOffset;
        maxFlingY = isCyclic ? int.MaxValue : currentItemOffset;
    }

    private void ComputeCurrentItemRect() {
        int itemLength = 10;
        rectCurrentItem.Set(rectDrawn.Left, wheelCenterY - halfItemHeight - itemLength, rectDrawn.Right, wheelCenterY + halfItemHeight + itemLength);
    }

    /// <summary>
    /// remainder keeps the sign of the offset. More than half a row rounds away from zero,
    /// otherwise back. With 40-pixel rows, -65 gives remainder -25 and returns -15, ending at -80;
    /// -55 gives +15, ending at -40.
    /// </summary>
    private int ComputeDistanceToEndPoint(int remainder) {
        if (Math.Abs(remainder) > halfItemHeight) {
            if (scrollOffsetY < 0) {
                return -itemHeight - remainder;
            } else {
                return itemHeight - remainder;
            }
        } else {
            return -remainder;
        }
    }

    /// <summary>
    /// Integer division truncates toward zero, so with 40-pixel rows an offset of -50 is one item
    /// past selectedItemPosition. The result is taken modulo the item count and floored at 0.
    /// </summary>
    private void UpdateCurrentItemPosition() {
        if (itemHeight == 0) {
            return;
        }
        var position = Math.Max(0, ((-scrollOffsetY / itemHeight) + selectedItemPosition) % data!.Count);
        position = position < 0 ? position + data!.Count : position;
        currentItemPosition = position;
    }

    private void SetOnWheelChangeListener(IOnWheelPickerChangedListener listener) => onWheelPickerChangedListener = listener;

    private bool IsPosInRang(int position) => position >= 0 && position < data!.Count;

    private static double ToRadians(double val) => (Math.PI / 180) * val;

    private int ComputeSpace(int degree) => (int)(Math.Sin(ToRadians(degree)) * halfWheelHeight);

    private int ComputeDepth(int degree) => (int)(halfWheelHeight - (Math.Cos(ToRadians(degree)) * halfWheelHeight));
}

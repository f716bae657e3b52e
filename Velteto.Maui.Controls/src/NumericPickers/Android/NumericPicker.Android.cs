using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Waf.Foundation;
using Velteto.Maui.Controls.NumericKeyboards;
using Velteto.Maui.Controls.Properties;
using Velteto.Quantities;
using Velteto.Quantities.QuantityUnits;

namespace Velteto.Maui.Controls.NumericPickers.Android {
	internal class NumericPicker : NumericKeyboard, IOnWheelPickerChangedListener {
		private const double IndicatorBarHeightDP = 25.0;

		/// <summary>
		/// Static, so the keyboard-or-picker choice is shared by every instance and survives
		/// between shows.
		/// </summary>
		private static bool isPickerActive = false;
		private readonly List<int> oldPickerRowSelections;
		private readonly ThrottledAction delayedUpdateActionService;
		private QuantityBase quantity;
		private double lastDownX;
		private double lastDownY;
		private double lastRampedValue;
		private bool isSyncingColumns = false; // Prevents reentrancy when setting values programmatically
		private IReadOnlyList<NumberPickerColumn> pickerColumns = Array.Empty<NumberPickerColumn>();
		private int actualScrollingPickerColumn = -1;
		private IndicatorBar indicatorBar;
		private RelativeLayout pickerLayout;

		public NumericPicker(Context context) : base(context) {
			oldPickerRowSelections = new List<int>();

			delayedUpdateActionService = new ThrottledAction(TryCommitPickerRampedValue, ThrottledActionMode.InvokeMaxEveryDelayTime, TimeSpan.FromMilliseconds(100));
		}

		protected override double FullHeightDP => base.FullHeightDP + IndicatorBarHeightDP;

		protected override void CreateKeyboardUI(double density) {
			base.CreateKeyboardUI(density);

			// Picker UI Layout
			pickerLayout = new RelativeLayout(Context) {
				Clickable = true,
				Focusable = false,
				FocusableInTouchMode = false
			};
			pickerLayout.SetMinimumWidth(RootWidth);
			pickerLayout.SetMinimumHeight((int)(170 * density));
			pickerLayout.SetVerticalGravity(GravityFlags.Center);
			pickerLayout.SetOnTouchListener(this);

			GradientDrawable pickerColor = new GradientDrawable();
			pickerColor.SetColor(NumericKeyboard.backgroundColor.ToArgb());
			pickerLayout.Background = pickerColor;
			RootLayout.AddView(pickerLayout);

			indicatorBar = new IndicatorBar(Context, 13);
			indicatorBar.SetIndicatorActive(isPickerActive ? 1 : 0);

			//PLACE INDICATOR BAR ABOVE PERCENTAGE BAR
			int indicatorHeight = (int)(IndicatorBarHeightDP * density);
			// The top margin places the indicator bar at the bottom edge, inside the height added
			// by FullHeightDP.
			RootLayout.AddView(indicatorBar, new RelativeLayout.LayoutParams(RootWidth, indicatorHeight) {
				TopMargin = RootHeight - indicatorHeight
			});
		}

		protected override void ShowKeyboardCore() {
			base.ShowKeyboardCore();

			if (isPickerActive) {
				KeyboardLayout.TranslationX = -RootWidth;
				pickerLayout.TranslationX = 0;
			} else {
				KeyboardLayout.TranslationX = 0;
				pickerLayout.TranslationX = RootWidth;
			}

			if (isPickerActive)
				StartPicker();

			UpdateIndicators();
		}

		public void InitPicker(QuantityBase quantity) {
			this.quantity = quantity;
		}

		public override bool OnTouch(View v, MotionEvent e) {
			int animationDuration = 250;
			switch (e?.Action) {
				case MotionEventActions.Down:
					lastDownX = e.RawX;
					lastDownY = e.RawY;
					// Down is consumed only while the keyboard page shows and the view is not a
					// KeyButton. Wheels and buttons must still receive it.
					return !isPickerActive && !(v is KeyButton); //Block button take nav, but DO NOT block picker
				case MotionEventActions.Up:
				case MotionEventActions.Cancel:
					// A swipe right of more than 200 raw pixels with under 120 pixels of vertical
					// drift switches back to the keyboard. Both thresholds are in pixels, not dp.
					if (e.RawX - lastDownX > 200 && Math.Abs(e.RawY - lastDownY) < 120) {
						if (isPickerActive == false)
							return false;
						isPickerActive = false;
						pickerLayout.Animate().TranslationX(RootWidth).SetDuration(animationDuration).Start();
						KeyboardLayout.Animate().TranslationX(0).SetDuration(animationDuration).Start();
						StopPicker();
					}
					// A swipe left under the same thresholds switches to the picker, which is
					// built before it slides in.
					if (e.RawX - lastDownX < -200 && Math.Abs(e.RawY - lastDownY) < 120) {
						if (isPickerActive)
							return false;
						isPickerActive = true;
						StartPicker();
						KeyboardLayout.Animate().TranslationX(-RootWidth).SetDuration(animationDuration).Start();
						pickerLayout.Animate().TranslationX(0).SetDuration(animationDuration).Start();
					}

					lastDownX = 0;
					UpdateIndicators();
					break;
			}

			return false; // Allow other elements to process the touch event
		}

		internal void NotifyHwKeyboardNewValueEntered() {
			if (!isPickerActive)
				return;

			SyncPickerToDisplayValue(quantity.DisplayValue);
			SavePickerSelections();
		}

		public int GetActualScrollingPickerColumn() {
			return actualScrollingPickerColumn;
		}

		public void OnWheelScrolling(int columnIdx) {
			// Do nothing while the picker is not active
			if (!isPickerActive)
				return;

			// Do nothing while a column other than the scrolling one calls the evaluation actions (can happen due to specific scrolling behaviour of wheels, there are first called on column other than the actions one)
			if (actualScrollingPickerColumn != -1 && actualScrollingPickerColumn != columnIdx)
				return;

			// Do perform the actions for the currently scrolling column
			actualScrollingPickerColumn = columnIdx;

			RampValueCore(columnIdx);
			TryCommitPickerRampedValue(); // Notify the quantity object about the change to let it ramp any current invalid values, so that details are shown in upper text field
		}

		public void OnWheelItemSelected(int columnIdx) {
			if (!isPickerActive)
				// Do nothing while the picker is not active
				return;

			// Clearing the tracked column lets the next scroll on any column be accepted.
			actualScrollingPickerColumn = -1;

			RampValueCore(columnIdx);
			TryCommitPickerRampedValue(); // Notify the quantity object about the change to let it ramp any current invalid values, so that details are shown in upper text field

			if (quantity == null)
				return;

			SyncPickerToDisplayValue(quantity.DisplayValue);
			SavePickerSelections();
		}

		/// <summary>
		/// The child index equals the column index, because the wheels are added in column order to
		/// a cleared layout.
		/// </summary>
		private int GetColumnItemPosition(int columnIndex) {
			return ((NumericWheelPicker)pickerLayout.GetChildAt(columnIndex)).CurrentItemPosition;
		}

		private void RampValueCore(int columnIndex) {
			if (quantity == null || isSyncingColumns)
				return;

			if (!pickerColumns.Any())
				return;

			string rampedValueStr = NumberPickerHelper.RampedValueActual(pickerColumns, GetColumnItemPosition, columnIndex);

			// If one value is null then the user clicked a unit button and didnt scroll (OR PICKER INVALID VALUE, E.G. LARGER THAN LIMITS)
			if (string.IsNullOrEmpty(rampedValueStr))
				return;

			// The helper's string is parsed with the current culture, so it must be formatted with
			// the same culture. A non-numeric string throws.
			double rampedValueActual = double.Parse(rampedValueStr, CultureInfo.CurrentCulture);
			bool mustSyncColumns = false; // If user scrolled a wheel strong enough that multiple representations of the new value should be selected in the wheels

			// This is one display resolution step in display units. For example, resolution 0.5
			// and factor 1 give 0.5.
			double quantumInDisplayUnits = quantity.GetDisplayResolution() / quantity.Multiplier.Factor;

			// columnSignificance is 0 for the last column and grows toward the first. With 3
			// columns, column 0 gets 2, so significance is 100^2 = 10000.
			if (rampedValueActual != lastRampedValue) {
				// get column significance (power of 100) where:
				// - despite the name significance, the NEAREST (to the wheel index) column has the HIGHEST significance
				// - despite the name significance, the significance correlates with how far is the value from exact quantity resolution representation retunred by display value
				var columnSignificance = Math.Abs(pickerColumns.Count - 1 - columnIndex);
				var significance = Math.Pow(100, columnSignificance);

				// represent scroll in units where we can interpret the number, where (1 quantity resolution = 100 units)
				// this is needed, in case the resolution is not 1 in quantity units, multiply
				double rampedValueChange = (lastRampedValue / quantumInDisplayUnits - rampedValueActual / quantumInDisplayUnits) / significance;

				// scrollSignificance is one full wheel step of this column in display units: the
				// quantum for the last column, 100 times that for each column further left. For
				// example, the last column with quantum 1 gives 100^1 / 100 * 1 = 1.
				var scrollSignificance = Math.Pow(100, columnSignificance + 1) / 100 * quantumInDisplayUnits; // + 1 because highest value adds 1 to the significance
																											  // strong forward scroll - synchronize (strong enough to loop all the way around)

				if (rampedValueChange > 70 && rampedValueChange < 100) {
					rampedValueActual += scrollSignificance * 100;
					mustSyncColumns = true;
				}
				// strong backward scroll - synchronize (strong enough to loop all the way around)
				else if (rampedValueChange >= 100) {
					rampedValueActual = lastRampedValue + scrollSignificance * 100;
					mustSyncColumns = true;
				}
				// strong forward scroll - synchronize
				else if (rampedValueChange < -70 && rampedValueChange > -100) {
					rampedValueActual -= scrollSignificance * 100;
					mustSyncColumns = true;
				}
				// strong scroll backward - synchronize
				else if (rampedValueChange <= -100) {
					rampedValueActual = lastRampedValue - scrollSignificance * 100;
					mustSyncColumns = true;
				}
				// user scrolled to zero - must sync to change e.g ++12 to 0+
				else if (Math.Abs(rampedValueActual) < 0.1) {
					// on zero crossing
					if ((lastRampedValue < 0 && rampedValueActual > 0) || (lastRampedValue > 0 && rampedValueActual < 0))
						mustSyncColumns = true;
				}
			}

			// Clamping happens after the wrap correction, so a corrected value outside the
			// quantity limits is pulled back before it is stored or synced.
			rampedValueActual = NumberPickerHelper.EnsureMinMaxRange(rampedValueActual, quantity);

			// lastRampedValue changes only when the clamped value differs. The sync skips the
			// scrolled column so it is not moved under the user's finger.
			if (lastRampedValue != rampedValueActual) {
				lastRampedValue = rampedValueActual;

				if (mustSyncColumns) {
					SyncPickerToDisplayValue(rampedValueActual, columnIndex);
					SavePickerSelections();
				}
			}

			// This throttled commit runs at most every 100 ms, in addition to the direct commits
			// made by the wheel callbacks.
			delayedUpdateActionService.InvokeAccumulated();
		}

		/// <summary>
		/// Synchronize all wheels to actually selected value (gathered from OnWheelItemSelected call)
		/// </summary>
		/// <param name="newRampedValue"></param>
		/// <param name="exceptComponent"></param>
		private void SyncPickerToDisplayValue(double newRampedValue, int exceptComponent = -1) {
			if (isSyncingColumns)
				return;

			// While this flag is set, RampValueCore returns at once, so positions set here are not
			// read back as user ramps.
			isSyncingColumns = true;
			for (int i = 0; i < pickerColumns.Count; i++) {
				if (exceptComponent != i) {
					// Find matching entry in this column
					NumberPickerEntry matchingEntry = pickerColumns[i].PickerEntries
						.FirstOrDefault(x => x.ReferenceValues.Any(r => Math.Abs(r - newRampedValue) < 1e-12));

					if (matchingEntry != null) {
						int matchingIndex = pickerColumns[i].PickerEntries.IndexOf(matchingEntry);
						((NumericWheelPicker)pickerLayout.GetChildAt(i)).SetSelectedItemPosition(
							matchingIndex, smoothScroll: false);
					}
				}
			}
			isSyncingColumns = false;
		}

		private void SavePickerSelections() {
			oldPickerRowSelections.Clear();

			for (int i = 0; i < pickerColumns.Count; i++) {
				NumericWheelPicker currentWheelPicker = (NumericWheelPicker)pickerLayout.GetChildAt(i);
				oldPickerRowSelections.Add(currentWheelPicker.CurrentItemPosition);
			}
		}

		private void TryCommitPickerRampedValue() {
			if (!isPickerActive) return;

			KeyboardParent?.TryCommitValue(lastRampedValue);
		}

		private void StartPicker() {
			// InitPicker must have set quantity before this runs, and DisplayText must parse in
			// the current culture.
			double rampedValueActual = double.Parse(quantity.DisplayText, CultureInfo.CurrentCulture);
			lastRampedValue = rampedValueActual;

			// Generate picker data
			pickerColumns = NumberPickerHelper.GeneratePickerData(quantity);

			// Clear Picker Layout
			ClearPickerLayout();

			var density = DeviceDisplay.MainDisplayInfo.Density;
			int pickerHeightPx = (int)(170 * density);  // fixed height

			// With no columns, a text label takes the wheels' place. Validation errors get their
			// own message.
			if (!pickerColumns.Any()) {
				var errorLabel = new TextView(Context);
				errorLabel.Typeface = Typeface.CreateFromAsset(Context.Assets, OFonts.RobotoRegularFileName);
				errorLabel.Text = quantity.HasErrors
					? Resources.PickerValidationErrorText
					: Resources.PickerTooManyValuesText;
				errorLabel.Gravity = GravityFlags.Center;
				errorLabel.SetPadding(0, 0, 0, 0);
				int textSizeSp = 18;
				errorLabel.SetTextSize(ComplexUnitType.Dip, (float)textSizeSp);
				errorLabel.SetTextColor(Color.White);
				errorLabel.SetSingleLine(false);

				int indicatorHeight = (int)(8 * density);
				var errorLayoutParams = new RelativeLayout.LayoutParams(RootWidth, pickerHeightPx) {
					LeftMargin = indicatorHeight,
					RightMargin = indicatorHeight,
				};
				pickerLayout.AddView(errorLabel, errorLayoutParams);
			}

			foreach (var pickerColumn in pickerColumns) {
				// Add wheels first
				var numWheel = new NumericWheelPicker(Context, pickerColumn, pickerColumns.IndexOf(pickerColumn));
				numWheel.Initialize(rampedValueActual, pickerColumn, this);
				numWheel.SetOnTouchListener(this);

				// Each wheel takes a third of the root width and is placed side by side by its
				// column index.
				int width = Math.Min(RootWidth / 3, RootWidth);
				pickerLayout.SetHorizontalGravity(GravityFlags.Center);
				pickerLayout.SetVerticalGravity(GravityFlags.Center);

				int indicatorHeight = (int)(8 * density);
				var layoutParams = new RelativeLayout.LayoutParams(width, pickerHeightPx - indicatorHeight) {
					LeftMargin = width * pickerColumns.IndexOf(pickerColumn),
					TopMargin = indicatorHeight,
				};
				pickerLayout.AddView(numWheel, layoutParams);
				numWheel.Activate();
			}
		}

		private void StopPicker() {
			// Cancelling the pending throttled commit stops a value from being committed after the
			// picker closes.
			delayedUpdateActionService.Cancel();

			// Reset tracking variable
			actualScrollingPickerColumn = -1;

			//ALSO, REBUILD NEW PICKERLAYOUT EACH TIME
			int i = pickerLayout.ChildCount - 1;
			while (i >= 0) {
				var wheel = pickerLayout.GetChildAt(i) as NumericWheelPicker;
				if (wheel != null) {
					wheel.SetOnTouchListener(null);
					wheel.Deactivate();
					pickerLayout.RemoveView(wheel);
				}
				i--;
			}
		}

		private void UpdateIndicators() {
			indicatorBar.SetIndicatorActive(isPickerActive ? 1 : 0);
		}

		private void ClearPickerLayout() {
			// RemoveAllViewsInLayout does not request a layout itself, so a layout and redraw are
			// requested explicitly.
			pickerLayout.RemoveAllViewsInLayout();
			pickerLayout.RequestLayout();
			pickerLayout.Invalidate();
		}
	}
}

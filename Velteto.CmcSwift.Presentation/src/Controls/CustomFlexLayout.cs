/*
 * A FlexLayout that chooses its wrap mode from its own allocated width on every size allocation.
 * It reports the result through IsWrapping, so bindings can react when the layout switches between
 * a single row and wrapped rows.
 */
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public class CustomFlexLayout : FlexLayout
    {
        #region Commands

        public static readonly BindableProperty WrappingThresholdProperty = BindableProperty.Create("WrappingThreshold", typeof(double), typeof(CustomFlexLayout), 800.0, BindingMode.OneWay);

        public static readonly BindableProperty IsWrappingProperty = BindableProperty.Create("IsWrapping", typeof(bool), typeof(CustomFlexLayout), null, BindingMode.OneWay);

        #endregion

        #region Parameters

        public double WrappingThreshold
        {
            get => (double)GetValue(WrappingThresholdProperty);
            set => SetValue(WrappingThresholdProperty, value);
        }

        public bool IsWrapping
        {
            get => (bool)GetValue(IsWrappingProperty);
            set => SetValue(IsWrappingProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // A strictly greater width keeps one row. With the default 800, a width of 1024 gives
            // NoWrap and IsWrapping false, while a width of 800 or 600 gives Wrap and IsWrapping
            // true.
            Wrap = Width > WrappingThreshold ? FlexWrap.NoWrap : FlexWrap.Wrap;
            IsWrapping = Wrap == FlexWrap.Wrap;
        }

        #endregion
    }
}

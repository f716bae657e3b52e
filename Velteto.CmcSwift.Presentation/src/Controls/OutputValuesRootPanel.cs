/*
 * Sets the panel's padding and its angle-symbol visibility flag each time a size is allocated,
 * based on the width and the number of children.
 */
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public class OutputValuesRootPanel : StackLayout
    {
        public static readonly BindableProperty IsAngleSymbolVisibleProperty =
            BindableProperty.Create(nameof(IsAngleSymbolVisible), typeof(bool), typeof(OutputValuesRootPanel),
            defaultValue: true);

        public object IsAngleSymbolVisible
        {
            get { return (bool)GetValue(IsAngleSymbolVisibleProperty); }
            set { SetValue(IsAngleSymbolVisibleProperty, value); }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var fontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            // With a medium font size of 16, for example, the panel counts as expanded above 320
            // wide, and the symbol shows when expanded or when there is at most one child.
            var isWidthExpanded = width > (fontSize * 20);
            IsAngleSymbolVisible = !(Children.Count > 1) || isWidthExpanded;

            // A single child on a panel wider than 490 gets right padding of half the width plus
            // 10, so a width of 600 gives 310.
            if (width > 490d && Children.Count == 1)
            {
                Padding = new Thickness(left: 0, top: 5, right: width / 2 + 10, bottom: 10);
            }
            else
            {
                Padding = new Thickness(left: 0, top: 5, right: 10, bottom: 10);
            }
        }
    }
}

/*
 * A ContentView that carries a placeholder flag and a test set as bindable properties. Both bind
 * two-way by default, so changes made from inside the view flow back to the bound source.
 */
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public class TestSetContentView : ContentView
    {
        /// <summary>
        /// Defaults to true, so the view counts as a placeholder until this is set or bound.
        /// </summary>
        public static readonly BindableProperty IsPlaceholderProperty =
            BindableProperty.Create("IsPlaceholder", typeof(bool), typeof(TestSetContentView), true, BindingMode.TwoWay);

        public static readonly BindableProperty TestSetProperty =
            BindableProperty.Create("TestSet", typeof(TestSet), typeof(TestSetContentView), null, BindingMode.TwoWay);

        public bool IsPlaceholder
        {
            get => (bool)GetValue(IsPlaceholderProperty);
            set => SetValue(IsPlaceholderProperty, value);
        }

        public TestSet TestSet
        {
            get => (TestSet)GetValue(TestSetProperty);
            set => SetValue(TestSetProperty, value);
        }
    }
}

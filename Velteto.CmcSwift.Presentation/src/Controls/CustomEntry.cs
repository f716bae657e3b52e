/*
 * An Entry that sets its return key to Next and passes itself to
 * VisualTreeHelper.UpdateAllTabIndex each time it gains focus. IsInitialized is only stored as a
 * one-way bindable value and is not read here.
 */
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty IsInitializedProperty = BindableProperty.Create(nameof(IsInitialized), typeof(bool), typeof(CustomEntry), false, BindingMode.OneWay);

        public bool IsInitialized
        {
            get => (bool)GetValue(IsInitializedProperty);
            set => SetValue(IsInitializedProperty, value);
        }

        public CustomEntry()
        {
            Focused += OnFocused;
            ReturnType = ReturnType.Next;
        }

        private void OnFocused(object sender, FocusEventArgs e)
        {
            VisualTreeHelper.UpdateAllTabIndex(this);
        }
    }
}

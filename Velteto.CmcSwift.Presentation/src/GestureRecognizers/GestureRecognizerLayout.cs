
/*
 * StackLayout with a bindable IsFocusable flag.
 */
namespace Velteto.CmcSwift.Presentation.GestureRecognizers {
	public class GestureRecognizerLayout : StackLayout {
		/// <summary>
		/// The flag defaults to true when no value is set or bound.
		/// </summary>
		public static readonly BindableProperty IsFocusableProperty =
			 BindableProperty.Create(nameof(IsFocusable), typeof(bool), typeof(GestureRecognizerLayout), true);

		public bool IsFocusable {
			get => (bool)GetValue(IsFocusableProperty);
			set => SetValue(IsFocusableProperty, value);
		}
	}
}

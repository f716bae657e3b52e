/*
 * Base gesture recognizer element holding a bindable command and parameter, which
 * GestureRecognizerHelper reads through IGestureCommand to run the command.
 */
using System.Windows.Input;

namespace Velteto.CmcSwift.Presentation.GestureRecognizers {
	public class GestureRecognizerCore : Element, IGestureRecognizer, IGestureCommand {
		/// <summary>
		/// Command defaults to null and binds one-way from the source.
		/// </summary>
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command",
			typeof(ICommand), typeof(PressedGestureRecognizer), null, BindingMode.OneWay);

		/// <summary>
		/// CommandParameter binds two-way by default, so a value set on the recognizer flows back
		/// to a bound source.
		/// </summary>
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter",
			typeof(object), typeof(PressedGestureRecognizer), null, BindingMode.TwoWay);

		public ICommand Command {
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public object CommandParameter {
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}
	}
}

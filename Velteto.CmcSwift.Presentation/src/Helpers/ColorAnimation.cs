/*
 * Animates a color on a VisualElement by blending two colors per channel and passing each frame's
 * color to a callback. A task completes when the animation ends.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Helpers
{
	public static class ColorAnimation
	{
		/// <summary>
		/// A fixed name links ColorTo and CancelColorTo to the same animation handle on an element.
		/// </summary>
		public static string ColorAnimationId
		{
			get { return "ColorAnimation"; }
		}

		/// <summary>
		/// Linear blend of each RGBA channel: t 0 gives from and t 1 gives to, so red 0 to 1 at t
		/// 0.25 gives 0.25.
		/// </summary>
		public static Color ColorTransform(Color from, Color to, double t)
		{
			return Color.FromRgba(from.R + t * (to.R - from.R),
				from.G + t * (to.G - from.G),
				from.B + t * (to.B - from.B),
				from.A + t * (to.A - from.A));
		}

		public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null)
		{
			// Without an easing, color changes at a constant rate.
			if (easing == null)
				easing = Easing.Linear;

			var taskCompletionSource = new TaskCompletionSource<bool>();

			// Runs at a 16 ms frame rate for length milliseconds, and the callback applies each
			// color.
			self.Animate<Color>(ColorAnimationId, t => ColorTransform(fromColor, toColor, t), callback, 16, length, easing,
				(v, c) =>
				{
					// The task result is the canceled flag passed to the finish callback.
					taskCompletionSource.SetResult(c);
				});

			return taskCompletionSource.Task;
		}

		/// <summary>
		/// Aborting the named animation ends ColorTo early with a canceled result.
		/// </summary>
		public static void CancelColorTo(this VisualElement self)
		{
			self.AbortAnimation(ColorAnimationId);
		}
	}
}

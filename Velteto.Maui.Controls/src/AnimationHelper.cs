namespace Velteto.Maui.Controls;

#region Using Directives

using System.Threading.Tasks; // TaskCompletionSource

#endregion

/// <summary>
///     Represents the result of an animation execution, including the final value and a flag indicating whether
///     the animation was canceled.
/// </summary>
/// <param name="FinalValue">The final value produced by the animation.</param>
/// <param name="IsCanceled">A boolean flag indicating whether the animation was terminated before completion (<c>true</c>) or completed successfully (<c>false</c>).</param>
public record struct AnimationResult(double FinalValue, bool IsCanceled);

/// <summary>
/// Provides extension methods for enhancing the functionality of animations.
/// </summary>
/// <remarks>
/// The <see cref="AnimationHelper"/> class contains utilities to work with animations, such as waiting for
/// animation completion in an asynchronous manner or extracting animation results for additional processing.
/// </remarks>
public static class AnimationHelper
{
    #region Methods

    /// <summary>
    /// Asynchronously commits the specified animation to the target element and returns the result of the
    /// animation operation.
    /// </summary>
    /// <param name="animation">The animation to be executed on the target element.</param>
    /// <param name="owner">The target element that the animation will be applied to.</param>
    /// <param name="name">The name of the animation to identify and manage it.</param>
    /// <param name="rate">The frame rate of the animation, specified in milliseconds (default is 16 ms).</param>
    /// <param name="length">The duration of the animation, specified in milliseconds (default is 250 ms).</param>
    /// <param name="easing">The easing function to apply to the animation for smoothing (default is <see langword="null"/>).</param>
    /// <param name="repeat">A delegate indicating whether the animation should repeat (default is <see langword="null"/>).</param>
    /// <returns>A task that represents the asynchronous operation, containing an <see cref="AnimationResult"/> that provides information
    /// about the final value and whether the animation was canceled.</returns>
    public static Task<AnimationResult> CommitAsync(this Microsoft.Maui.Controls.Animation animation, Microsoft.Maui.Controls.IAnimatable owner, string name, uint rate = 16, uint length = 250, Microsoft.Maui.Easing? easing = null, Func<bool>? repeat = null)
    {
        // The source is completed only by the finished callback; the returned task does not
        // complete until that callback runs.
        TaskCompletionSource<AnimationResult> tcs = new();

        // The finished callback may run once per cycle of a repeating animation; TrySetResult
        // keeps the first result and ignores later calls, so the task completes after the first cycle.
        animation.Commit(owner, name, rate, length, easing, (finalValue, isCanceled) => tcs.TrySetResult(new AnimationResult(finalValue, isCanceled)), repeat);

        // Cancellation is reported through IsCanceled in the result, not by faulting or canceling
        // the task, so awaiting code must check the flag.
        return tcs.Task;
    }

    #endregion
}

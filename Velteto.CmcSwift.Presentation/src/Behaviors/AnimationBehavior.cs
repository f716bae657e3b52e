/*
 * Attaches to a StackLayout and exposes a Start command that runs a shake, expand/collapse or fade
 * animation on it. Whenever the layout's binding context changes, the behavior takes on that
 * context and creates a new command. The two-way Start binding then hands that command back to the
 * source. For expand/collapse and fade, the command parameter is a bool giving the target state.
 */
using System;
using System.Windows.Input;
using System.Waf.Applications;
using Velteto.CmcSwift.Presentation.Controls;
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Behaviors
{
    public class AnimationBehavior : Behavior<StackLayout>
    {
        /// <summary>
        /// Two-way, so the command assigned in OnBindingContextChanged is written back to whatever
        /// source property Start is bound to.
        /// </summary>
        public static readonly BindableProperty StartProperty =
            BindableProperty.Create(nameof(Start), typeof(ICommand), typeof(AnimationBehavior), null, BindingMode.TwoWay);

        public static readonly BindableProperty AnimationTypeProperty =
            BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(AnimationBehavior),
                                         AnimationType.ExpandCollapse);
        /// <summary>
        /// The layout this behavior is attached to. It is null before attach and after detach, and
        /// in that case StartAnimation does nothing.
        /// </summary>
        private StackLayout stackLayoutObject;
        public ICommand Start
        {
            get { return (ICommand)GetValue(StartProperty); }
            set { SetValue(StartProperty, value); }
        }

        public AnimationType AnimationType
        {
            get { return (AnimationType)GetValue(AnimationTypeProperty); }
            set { SetValue(AnimationTypeProperty, value); }
        }
        protected override void OnAttachedTo(StackLayout bindable)
        {
            base.OnAttachedTo(bindable);
            stackLayoutObject = bindable;
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(StackLayout bindable)
        {
            bindable.BindingContextChanged -= OnBindingContextChanged;
            stackLayoutObject = null;
            base.OnDetachingFrom(bindable);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Copies the layout's context onto the behavior so that its own bindings resolve
            // against it. The command is created only once that context is non-null.
            BindingContext = stackLayoutObject?.BindingContext;
            if (BindingContext != null)
            {
                Start = new DelegateCommand(StartAnimation);
            }
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        private void StartAnimation(object parameter)
        {
            if (stackLayoutObject == null)
            {
                return ;
            }
            // Clears running animations, including both named ones, so a new run starts from the
            // current scale and height instead of competing with an unfinished run.
            stackLayoutObject.CancelAnimations();
            stackLayoutObject.AbortAnimation("shakeAnimation");
            stackLayoutObject.AbortAnimation("heightAnimation");
            if (AnimationType == AnimationType.Shake)
            {
                var shakeAnimn = new Animation();
                // Scale rises from 1 to 1.07 over the first 35% and returns to 1 by 70%. Over 700
                // ms that is about 245 ms each way, then 210 ms at rest.
                shakeAnimn.Add(0, 0.35, new Animation((double y) => stackLayoutObject.Scale = y, 1, 1.07));
                shakeAnimn.Add(0.35, 0.7, new Animation((double y) => stackLayoutObject.Scale = y, 1.07, 1));
                shakeAnimn.Commit(stackLayoutObject, "shakeAnimation", 16, 700, Easing.CubicInOut);
                return;
            }
            else if (AnimationType == AnimationType.ExpandCollapse)
            {
                // Expand/collapse needs a bool target state and an ExpanderStackLayout that
                // supplies the heights; otherwise nothing animates.
                if (!(parameter is bool))
                {
                    return;
                }
                var IsExpanded = (bool)parameter;
                if (!(stackLayoutObject is ExpanderStackLayout expander))
                {
                    return;
                }
                if (IsExpanded)
                {
                    var expanAn = new Animation();
                    // Height moves from the current measured Height to ExpandedHeight in the first
                    // quarter of 250 ms, about 62 ms, while opacity fades in over 400 ms.
                    expanAn.Add(0, 0.25, new Animation((double v) => stackLayoutObject.HeightRequest = v,
                        stackLayoutObject.Height, expander.ExpandedHeight));
                    expanAn.Commit(stackLayoutObject, "heightAnimation", 16, 250, Easing.SinInOut);
                    stackLayoutObject.FadeTo(1, 400, Easing.SinInOut);
                }
                else
                {
                    var collAn = new Animation();
                    // Collapse uses a 400 ms span, so the height change takes the first 100 ms,
                    // while opacity fades out over 250 ms.
                    collAn.Add(0, 0.25, new Animation((double v) => stackLayoutObject.HeightRequest = v,
                        stackLayoutObject.Height, expander.CollapsedHeight));
                    collAn.Commit(stackLayoutObject, "heightAnimation", 16, 400, Easing.SinInOut);
                    stackLayoutObject.FadeTo(0, 250, Easing.SinInOut);
                }
            }
            else if (AnimationType == AnimationType.Fade)
            {
                // true fades in and false fades out; here the parameter is cast straight to bool.
                if ((bool)parameter)
                {
                    stackLayoutObject.FadeTo(1, 400, Easing.CubicInOut);
                }
                else
                {
                    stackLayoutObject.FadeTo(0, 400, Easing.CubicInOut);
                }
            }
        }
    }
    /// <summary>
    /// Selects which branch StartAnimation runs.
    /// </summary>
    public enum AnimationType
    {
        ExpandCollapse,
        Shake,
        Fade
    }
}

/*
 * Stack layout that moves between an expanded and a collapsed height. A binding-context change
 * snaps HeightRequest to the height for the current IsExpanded, while changes to IsExpanded or
 * ExpandedHeight run Update, which animates the height and fades the opacity. Collapsing ends by
 * hiding the layout so it stops blocking scrolling. CollapsedHeight has no change handler, so a
 * new value only applies on the next toggle or binding-context change.
 */
using System;
using System.Threading.Tasks;

using Xamarin.CommunityToolkit.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public class ExpanderStackLayout : StackLayout
    {
        /// <summary>
        /// Both heights default to 100, so until one is set, expanding and collapsing reach the
        /// same height and only opacity and visibility change.
        /// </summary>
        public static readonly BindableProperty CollapsedHeightProperty = BindableProperty.Create(nameof(CollapsedHeight), typeof(double), typeof(ExpanderStackLayout), defaultValue: (double)100, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ExpandedHeightProperty = BindableProperty.Create(nameof(ExpandedHeight), typeof(double), typeof(ExpanderStackLayout), defaultValue: (double)100, defaultBindingMode: BindingMode.OneWay, propertyChanged: ExpandedHeightChanged);

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(ExpanderStackLayout), defaultValue: true, defaultBindingMode: BindingMode.OneWay, propertyChanged: IsExpandedChanged);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Snaps without animation and does not call Update, so IsVisible and Opacity keep
            // their values.
            this.HeightRequest = this.IsExpanded ? this.ExpandedHeight : this.CollapsedHeight;
        }

        public double ExpandedHeight
        {
            get { return (double)GetValue(ExpandedHeightProperty); }
            set { SetValue(ExpandedHeightProperty, value); }
        }

        public double CollapsedHeight
        {
            get { return (double)GetValue(CollapsedHeightProperty); }
            set { SetValue(CollapsedHeightProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        static void IsExpandedChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is ExpanderStackLayout expanderStack)
            {
                expanderStack.Update();
            }
        }

        static void ExpandedHeightChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is ExpanderStackLayout expanderStack)
            {
                expanderStack.Update();
            }
        }

        /// <summary>
        /// Callers do not wait for this async void method, so a toggle during the collapse delay
        /// starts a second Update that runs alongside the first.
        /// </summary>
        internal async void Update()
        {
            if (this.IsExpanded)
            {
                this.IsVisible = true;
                var heightAnimation = new Animation();
                // Starts from the current rendered Height. The 0 to 0.25 segment of the 250 ms
                // commit lasts about 62 ms, while the fade takes 400 ms.
                heightAnimation.Add(0, 0.25, new Animation(y => this.HeightRequest = y, Height, ExpandedHeight));
                heightAnimation.Commit(this, "expandAnimation", 16, 250, Easing.SinInOut);
                await this.FadeTo(1, 400, Easing.SinInOut);

            }
            else
            {
                var heightAnimation = new Animation();
                heightAnimation.Add(0, 0.25, new Animation(v => this.HeightRequest = v, Height, CollapsedHeight));
                // Here the segment is a quarter of 400 ms, which is 100 ms, and the fade takes 250
                // ms.
                heightAnimation.Commit(this, "collapseAnimation", 16, 400, Easing.SinInOut);
                await this.FadeTo(0, 250, Easing.SinInOut);

                // This gives the "collapse" animation time to complete and to
                // return the layout to its collapsed height before we hide
                await Task.Delay(400);
                // Checked again after the delay because IsExpanded may have turned true meanwhile,
                // and hiding then would hide a layout that is expanding.
                if (!this.IsExpanded)
                {
                    // NOTE: We must hide the layout once faded out or else
                    // it will prevent the page from scrolling if the layout
                    // is within a scroll view.
                    this.IsVisible = false;
                }
            }
        }
    }
}

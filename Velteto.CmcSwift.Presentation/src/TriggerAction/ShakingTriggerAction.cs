/*
 * Plays a short horizontal shake animation on the element that fired the trigger.
 */
using Velteto.Quantities;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Velteto.CmcSwift.Presentation.TriggerAction
{
    public class ShakingTriggerAction : TriggerAction<VisualElement>
    {
        protected override async void Invoke(VisualElement sender)
        {

              await Task.Delay(5);
              // Each TranslateTo moves to an absolute offset over 50 ms: x goes -10, 10, -5, 5 and
              // then back to 0. The vertical offset stays at 5 throughout, so the element finishes
              // 5 units below its layout position.
              await sender.TranslateTo(-10, 5, 50);
              await sender.TranslateTo(10, 5, 50);
              await sender.TranslateTo(-5, 5, 50);
              await sender.TranslateTo(5, 5, 50);
              await sender.TranslateTo(0, 5, 50);
        }
    }
}

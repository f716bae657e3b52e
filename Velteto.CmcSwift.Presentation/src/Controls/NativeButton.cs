/*
 * Keeps a font-glyph icon on the button the same color as its text, syncing it when the button
 * gets a parent and on each press and release, so a TextColor change is picked up at the next of
 * these events.
 */
using System;
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public class NativeButton : Button
    {
        public NativeButton()
        {
            Pressed += CustomButton_Pressed;
            Released += CustomButton_Released;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            UpdateIconPressedState();
        }

        private void CustomButton_Released(object sender, EventArgs e)
        {
            UpdateIconPressedState();
        }

        private void CustomButton_Pressed(object sender, EventArgs e)
        {
            UpdateIconPressedState();
        }

        private void UpdateIconPressedState()
        {
            // Other kinds of image source are left untouched.
            if (this.ImageSource is FontImageSource fontIcon)
            {
                fontIcon.Color = TextColor;
            }
        }
    }
}

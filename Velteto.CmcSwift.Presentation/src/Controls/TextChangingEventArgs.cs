/*
 * Event data holding the proposed new text, with a settable Handled flag that handlers can raise.
 */
using System;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public class TextChangingEventArgs : EventArgs
    {
        public TextChangingEventArgs(string newText)
        {
            NewText = newText;
        }

        public string NewText { get; }

        public bool Handled { get; set; }
    }
}

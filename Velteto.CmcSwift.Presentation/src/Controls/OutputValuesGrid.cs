using System;
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Controls
{
    /// <summary>
    /// Shifts the angle symbol label so it follows the width of the phase angle label.
    /// </summary>
    public class OutputValuesGrid : Grid
    {
        private readonly Lazy<Label> angleSymbolLabel;
        private readonly Lazy<Label> phaseAngleLabel;

        public OutputValuesGrid()
        {
            // The labels are looked up on first use, because named children may not exist yet
            // while the constructor runs.
            angleSymbolLabel = new Lazy<Label>(() => (Label)FindByName("angleSymbol"));
            phaseAngleLabel = new Lazy<Label>(() => (Label)FindByName("phaseAngle"));
        }

        /// <summary>
        /// This method will be invoked with each size change allocation
        /// of each element of the page based on the screen.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Skips the pass before the grid has a real width.
            if (width < 1)
            {
                return;
            }

            if (!angleSymbolLabel.Value.IsVisible)
            {
                return;
            }

            // Shift the angleSymbol based on the width of the phase angle label.
            var fontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            // Example: a 60-wide phase label with font size 20 gives (60 - 20) / 4 = 10; labels
            // narrower than the font size give 0.
            var translationX = Math.Max(0, phaseAngleLabel.Value.Width - fontSize) / 4;
            angleSymbolLabel.Value.TranslationX = translationX;
        }
    }
}

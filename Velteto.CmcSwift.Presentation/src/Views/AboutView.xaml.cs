/*
 * Code-behind for the about page: it loads its XAML layout and implements the view interface by
 * showing a text prompt for a password.
 */
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Properties;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class AboutView : OContentPage, IAboutView
    {
        public AboutView()
        {
            this.InitializeComponent();
        }

        public Task<string> ShowEnterDebugModePassword(string title, string message, string accept, string cancel, int maxLength)
        {
            // maxLength is passed by name so the optional placeholder keeps its default while the
            // prompt still caps input length.
            return DisplayPromptAsync(title, message, accept, cancel, maxLength: maxLength);
        }
    }
}

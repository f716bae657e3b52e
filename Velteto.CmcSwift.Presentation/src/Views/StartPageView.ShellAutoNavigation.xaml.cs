/*
 * Shows the start page for half a second, then moves the Shell to the available-tests route; the
 * constructor hooks Appearing, so this redirect runs each time the page appears, with DiagHelper
 * logging start, pass or failure.
 */
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Applications.Helpers;
using System;
using System.Threading.Tasks;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class StartPageView : OContentPage, IStartPageView
    {
        public StartPageView()
        {
            InitializeComponent();
            
            // Subscribe to page appearing event
            Appearing += OnPageAppearing;
        }

        /// <summary>
        /// Being an async void event handler, an escaping exception would reach no caller, so all
        /// failures are caught here.
        /// </summary>
        private async void OnPageAppearing(object? sender, EventArgs e)
        {
            try
            {
                DiagHelper.Start($"Navigating automatically to {MainPage.AvailableTestsPageName} page", OscSettings: null);
                
                // Minimal delay to see the start page
                await Task.Delay(500);
                
                // True animates the transition; Pass runs only if this await completes without
                // throwing.
                await Shell.Current.GoToAsync(MainPage.AvailableTestsPageName, true);
                DiagHelper.Pass($"Successfully navigated to {MainPage.AvailableTestsPageName} page", OscSettings: null);
            }
            catch (Exception ex)
            {
                DiagHelper.LogAndNotifyUserException("Failed to automatically navigate from StartPageView to AvailableTestsPageName", ex);
                DiagHelper.Fail($"Navigation to {MainPage.AvailableTestsPageName} failed", OscSettings: null);
            }
        }
    }
}

/*
 * Declares the page class that implements IChooseTestSetView on an OContentPage base; its
 * constructor just builds the layout from the page's XAML.
 */
using Velteto.CmcSwift.Applications.Views;
using Velteto.Maui.Controls;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using DC = Velteto.DomainComposition.Entities;
using Velteto.CmcSwift.Applications.ViewModels;
using System.Waf.Applications;
using Application = Microsoft.Maui.Controls.Application;
using BindableObject = Microsoft.Maui.Controls.BindableObject;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using Label = Microsoft.Maui.Controls.Label;
using NTsil.Custom_Maui.Controls;
using Velteto.CmcSwift.Presentation.Controls;
using NLog;


namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class ChooseTestSetView : OContentPage, IChooseTestSetView
    {
        /// <summary>
        /// Static, so one NLog logger named after this class serves every instance.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The XAML-named controls stay null until InitializeComponent returns.
        /// </summary>
        public ChooseTestSetView() => InitializeComponent();

    }
}

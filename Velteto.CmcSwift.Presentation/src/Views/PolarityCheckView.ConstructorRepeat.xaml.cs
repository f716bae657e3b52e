/*
 * Defines a partial MAUI content page whose parameterless constructor builds its XAML-declared
 * content.
 */
using System.Diagnostics.CodeAnalysis;
using Autofac;
using NLog;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Properties;
using Velteto.Maui.Controls;
using Velteto.Quantities;
using PanCardView;
using PanCardView.Processors;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class PolarityCheckView : ExecutionContentPage, IPolarityCheckView
    {
        public PolarityCheckView()
        {
            // Loads the XAML markup and assigns named elements, so any code that touches those
            // elements must run after this call.
            InitializeComponent();
        }
    }
}

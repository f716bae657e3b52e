using Microsoft.Maui.Controls.Xaml;
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Events;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Jobs;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.ViewModels;
using Velteto.CmcSwift.Presentation.ViewModels.Channels;
using Velteto.CmcSwift.Presentation.ViewModels.Elements;
using Velteto.CmcSwift.Presentation.ViewModels.FormFacas.Analog;
using Velteto.CmcSwift.Presentation.ViewModels.FormFacas.Binary;
using Velteto.CmcSwift.Presentation.ViewModels.FormFacas.ComplexBurden;
using Velteto.CmcSwift.Presentation.ViewModels.FormFacas.ComplexFrequency;
using Velteto.CmcSwift.Presentation.ViewModels.FormFacas.ComplexPower;
using Velteto.CmcSwift.Presentation.ViewModels.Iec61850;
using Velteto.DomainComposition;
using Velteto.Maui.Controls;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Presentation.Views;

[XamlFilePath("Views\\TestView.xaml")]
public partial class TestView : ExecutionContentPage, ITestView, IView, IExecutionAware
{
}

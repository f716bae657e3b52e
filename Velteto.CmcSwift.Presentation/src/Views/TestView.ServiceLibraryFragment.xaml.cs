using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Extensions;
using Velteto.CmcSwift.Presentation.Utilities;
using Application = Microsoft.Maui.Controls.Application;
using ApplicationLogger = ServiceLibrary.Loggers.ApplicationLogger;
using ContentPage = Velteto.CmcSwift.Presentation.Controls.ExecutionContentPage;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ContentPage, Applications.Services.IExecutionAware, Applications.Views.ITestView {
}

namespace Velteto.CmcSwift.Presentation.Views;

using Microsoft.Maui.Graphics;
using Velteto.CmcSwift.Applications.Models;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.CmcSwiftService;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.Quantities;
using static Microsoft.Maui.ApplicationModel.Permissions;

public partial class TestView : ExecutionContentPage, ITestView
{
}

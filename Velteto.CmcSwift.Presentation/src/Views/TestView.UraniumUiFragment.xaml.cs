using Velteto.CmcSwift.Applications.Services.Data;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;

using CommunityToolkit.Maui.Layouts;

using Velteto.CmcSwift.Applications;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Controls;

using PanCardView;

using UraniumUI.Material.Views;

#pragma warning disable IDE0052
#pragma warning disable CA2214

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
}
#pragma warning restore IDE0052
#pragma warning restore CA2214

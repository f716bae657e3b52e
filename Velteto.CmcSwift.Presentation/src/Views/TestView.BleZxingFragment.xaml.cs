using System.Waf.Applications;
using Autofac;
using Velteto.CmcSwift.Applications.Views;
using VeltetoTsC = System.Timers;

using Velteto.CmcSwift.Applications.Helpers;
using Microsoft.Maui.Storage;
using Velteto.CmcSwift.Applications.Extensions;
using Plugin.BLE.Abstractions.EventArgs;
using Velteto.Quantities;
using Newtonsoft.Json.Linq;
using Application = Microsoft.Maui.Controls.Application;
using NLog.LayoutRenderers.Wrappers;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.DomainComposition.Json.Entities;
using Velteto.CmcSwift.Applications.Commands;
using Velteto.CmcSwift.Applications.Services;
using Microsoft.Maui.Graphics;
using System.Waf.Core;
using Microsoft.AppCenter.Crashes;
using ZXing.Common;
using Velteto.Maui.Controls.Helpers;
using static Velteto.CmcSwift.Applications.Conventions.ExportDescriptor;
using Velteto.CmcSwift.Applications.Conventions;
using Velteto.CmcSwift.Applications.Contracts;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views {
    public partial class TestView : ExecutionContentPage, ITestView, IExecutionAware {

    }
}

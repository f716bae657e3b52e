/*
 * Gives its view the binary inputs service and a test set configuration; the configuration is
 * assigned after construction and is null until then.
 */
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSetConfigs;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class DebounceDeglitchViewModel : ViewModelCore<IDebounceDeglitchView>
{
    public DebounceDeglitchViewModel(IDebounceDeglitchView view) : base(view) { }
    public required IBinaryInputsService BinaryInputsService { get; init; }
    public TestSetConfig TestSetConfig { get; set; } = null!;
}

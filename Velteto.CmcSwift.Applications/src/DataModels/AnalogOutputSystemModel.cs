/*
 * Adds a selection flag with change notification to the base system model, whose group and config
 * names are computed once in its constructor.
 */
using Velteto.CmcSwift.Domain.TestSystems;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Applications.DataModels;
public class AnalogOutputSystemModel : AnalogOutputSystemCoreModel
{
    private bool isSelected;

    public AnalogOutputSystemModel(AnalogOutputSystem system)
      : base(system)
    {
    }

    public bool IsSelected
    {
        get => this.isSelected;
        set => this.SetProperty(ref this.isSelected, value, nameof(IsSelected));
    }
}

/*
 * Holds sample values for a control gallery view: two voltage quantities bounded to 0.1 to 1000,
 * checked against each other, and a picker list whose selection changes are logged.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Units;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class ControlGalleryViewModel : ViewModelCore<IControlGalleryView>
{
    private readonly Quantity<Volt> quantity1;
    private readonly Quantity<Volt> quantity2;
    private string selectedPickerItem;

    public ControlGalleryViewModel(IControlGalleryView view) : base(view, false)
    {
        quantity1 = new Quantity<Volt>(23.45)
        {
            MinValue = 0.1,
            MaxValue = 1000
        };
        quantity2 = new Quantity<Volt>(234.5)
        {
            MinValue = 0.1,
            MaxValue = 1000
        };
        // ValidateValues is registered with both quantities. Starting at 23.45 and 234.5 passes,
        // but lowering the second value to 10 produces the message.
        QuantityValidationRule.CreateAndAdd(ValidateValues, quantity1, quantity2);
        // Starts on the first picker entry so the selection is set from the outset.
        selectedPickerItem = PickerItems[0];
    }

    public IReadOnlyList<string> PickerItems { get; } = new[] { "Test 1", "Second entry", "Another one" };

    public string SelectedPickerItem
    {
        get => selectedPickerItem;
        set => SetProperty(ref selectedPickerItem, value);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(SelectedPickerItem)) { Log.Default.Info($"SelectedPickerItem: {SelectedPickerItem}"); }
    }

    public QuantityBase QuantityValue1 => quantity1;
    public QuantityBase QuantityValue2 => quantity2;

    /// <summary>
    /// Null means no error. Equal values pass, because only a second value strictly smaller than
    /// the first fails.
    /// </summary>
    private IEnumerable<string>? ValidateValues(ValidationContext context) =>
        quantity2.Value < quantity1.Value ? ["The second value must be larger than the first value."] : null;
}

/*
 * Builds the list of power rows for an analog output setting and replaces Items with a new list
 * each time the setting changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Applications.DataModels;

public sealed class PowersOutputValuesModel : OutputValuesModelCore
{
    #region Fields

    private IReadOnlyList<PowerOutputItem> items;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Names are matched to powers by position, and the last name is kept for the sum row.
    /// </summary>
    public IReadOnlyList<string> PowerNames { get; } = new[] { "L1", "L2", "L3", "∑" };

    public IReadOnlyList<PowerOutputItem> Items
    {
        get => items;
        private set => SetProperty(ref items, value);
    }

    #endregion Properties

    #region Constructors

    public PowersOutputValuesModel(AnalogOutputSystemValue systemValue) : base(systemValue)
    {
        items = CreateItems();
    }

    #endregion Constructors

    #region Methods

    protected override void OnSettingsChanged() => Items = CreateItems();

    /// <summary>
    /// Each entry of Powers takes the name at its index, so three powers become L1, L2 and L3; a
    /// non-null PowerSum adds one more row named ∑. More than four powers would index past
    /// PowerNames.
    /// </summary>
    private IReadOnlyList<PowerOutputItem> CreateItems()
    {
        var items = AnalogOutputSystemValue.Setting.Powers
            .Select((x, i) => new PowerOutputItem(PowerNames[i], x));
        if (AnalogOutputSystemValue.Setting.PowerSum is { } powerSum)
        {
            items = items.Concat(
                new[]
                {
                    new PowerOutputItem(PowerNames[^1], powerSum)
                }
            );
        }

        // Materialized so the items and their unit subscriptions are created once rather than on
        // every enumeration.
        return items.ToArray();
    }

    #endregion Methods
}

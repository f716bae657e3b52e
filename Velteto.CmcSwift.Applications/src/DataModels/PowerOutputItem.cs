/*
 * Describes one named power value for display and keeps a "+" suffix label in step with the active
 * multi-volt unit.
 */
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Units;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Applications.DataModels;

public sealed class PowerOutputItem : Model
{
    #region Fields

    private string? perUnitPlusLabel;

    #endregion Fields

    #region Properties

    public string PowerName { get; }
    public PowerValue Value { get; }

    public string? PerUnitPlusLabel
    {
        get => perUnitPlusLabel;
        private set => SetProperty(ref perUnitPlusLabel, value);
    }

    #endregion Properties

    #region Constructors

    public PowerOutputItem(string powerName, PowerValue value)
    {
        PowerName = powerName;
        Value = value;

        // Assigned to the field so construction raises no change notification.
        perUnitPlusLabel = GetPerUnitPlusLabel();

        // Any property change on the shared unit definition recomputes the label through the
        // setter, which notifies only when the label actually differs.
        WeakEvent.PropertyChanged.Add(UnitDefinition<MultiVolt>.Instance, (s, e) => PerUnitPlusLabel = GetPerUnitPlusLabel());
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Yields "+" only while the active unit is the per-unit one, otherwise null.
    /// </summary>
    private static string? GetPerUnitPlusLabel()
        => UnitDefinition<MultiVolt>.Instance.Active == UnitDefinition<MultiVolt>.Instance.PerUnit ? "+" : null;

    #endregion Methods
}

/*
 * Base for output value views built from one analog output system value: it subscribes weakly to
 * that value and, whenever its Setting property changes, calls OnSettingsChanged so derived models
 * can rebuild what they show.
 */
using System.ComponentModel;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.TestSequence;

namespace Velteto.CmcSwift.Applications.DataModels;

public abstract class OutputValuesModelCore : Model
{
    #region Properties

    public AnalogOutputSystemValue AnalogOutputSystemValue { get; }

    #endregion Properties

    #region Constructors

    protected OutputValuesModelCore(AnalogOutputSystemValue systemValue)
    {
        AnalogOutputSystemValue = systemValue;

        WeakEvent.PropertyChanged.Add(systemValue, SystemValuePropertyChanged);
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Does nothing here; overrides rebuild their items from the new Setting.
    /// </summary>
    protected virtual void OnSettingsChanged()
    {
    }

    #endregion Methods

    #region Event Handlers

    private void SystemValuePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(AnalogOutputSystemValue.Setting))
        {
            OnSettingsChanged();
        }
    }

    #endregion Event Handlers
}

namespace Velteto.CmcSwift.Domain.TestSetConfigs
{
    /// <summary>
    /// Told when an analog output config changes, so the signals built from it are rebuilt.
    /// </summary>
    public interface IAnalogOutputConfigChangedService
    {
        void NotifyAnalogOutputConfigChanged();
    }
}

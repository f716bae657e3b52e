namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// Platform look of the device around the app: status bar colour, notch and home indicator.
/// </summary>
public interface IDevicePresentationService
{
    void SetSystemStatusBarColor(bool isExecuting);

    bool HasNotch();

    bool HasHomeIndicator();
}

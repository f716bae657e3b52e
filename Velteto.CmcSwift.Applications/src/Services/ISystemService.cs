/*
 * Platform services: opening a browser, composing email with attachments, OpenPhone with a number,
 * vibrating, and keeping the screen on. Accelerometer monitoring is started and stopped as a pair
 * and raises a fall event.
 */
namespace Velteto.CmcSwift.Applications.Services;

public interface ISystemService
{
    event EventHandler AccelerometerDeviceFallenDetected;

    Task OpenBrowser(Uri uri);

    Task ComposeEmail(string emailTo, string subject, string body, params string[] attachmentFilePaths);

    void OpenPhone(string number);

    void Vibrate();

    void KeepScreenOn(bool keepOn);

    void StartAccelerometerMonitor();

    void StopAccelerometerMonitor();
}

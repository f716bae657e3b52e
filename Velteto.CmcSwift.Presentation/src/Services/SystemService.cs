using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// The platform features through MAUI Essentials. A fall is taken as a reading far below gravity
/// (free fall) while the accelerometer is monitored.
/// </summary>
internal sealed class SystemService : ISystemService
{
    /// <summary>
    /// Readings are in multiples of g; at rest the magnitude is about 1.
    /// </summary>
    private const double freeFallThreshold = 0.3;

    public event EventHandler? AccelerometerDeviceFallenDetected;

    public Task OpenBrowser(Uri uri)
    {
        return Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
    }

    public Task ComposeEmail(string emailTo, string subject, string body, params string[] attachmentFilePaths)
    {
        var message = new EmailMessage(subject, body, emailTo);
        foreach (var path in attachmentFilePaths)
        {
            message.Attachments!.Add(new EmailAttachment(path));
        }

        return Email.Default.ComposeAsync(message);
    }

    public void OpenPhone(string number)
    {
        PhoneDialer.Default.Open(number);
    }

    public void Vibrate()
    {
        Vibration.Default.Vibrate();
    }

    public void KeepScreenOn(bool keepOn)
    {
        DeviceDisplay.Current.KeepScreenOn = keepOn;
    }

    public void StartAccelerometerMonitor()
    {
        Accelerometer.Default.ReadingChanged += AccelerometerReadingChanged;
        Accelerometer.Default.Start(SensorSpeed.Game);
    }

    public void StopAccelerometerMonitor()
    {
        Accelerometer.Default.ReadingChanged -= AccelerometerReadingChanged;
        Accelerometer.Default.Stop();
    }

    private void AccelerometerReadingChanged(object? sender, AccelerometerChangedEventArgs e)
    {
        if (e.Reading.Acceleration.Length() < freeFallThreshold)
        {
            AccelerometerDeviceFallenDetected?.Invoke(this, EventArgs.Empty);
        }
    }
}

/*
 * Supplies Android display details to the shared presentation layer. It colours the status bar by
 * whether something is executing, reports no notch or home indicator, and turns keyboard height
 * changes into an event.
 */
using Android.App;
using Android.Graphics;
using Velteto.CmcSwift.Presentation.Services;
using System;

namespace Velteto.CmcSwift.Droid.Services
{
    public class DevicePresentationService : IDevicePresentationService
    {
        public void SetSystemStatusBarColor(bool isExecuting)
        {
            var makeStatusBarDarkerWhenRecording = isExecuting;

            // The first colour applies while isExecuting is true, the second otherwise.
            var statusBarColor = makeStatusBarDarkerWhenRecording ? "#ffa61021" : "#ff12579b";

            // Android: Status Bar Color is only available for Android 5.0 (= API >= 21) devices
            ((Activity)MainActivity.Current).Window.SetStatusBarColor(Color.ParseColor(statusBarColor));
        }

        public bool HasNotch()
        {
            return false;
        }

        public bool HasHomeIndicator()
        {
            return false;
        }

        public event EventHandler<KeyboardEventArgs>? KeyboardStateChangingEvent;
        public void KeyboardStateChanging(double newKeyboardHeight)
        {
            // Any positive height counts as the keyboard being shown; zero or less counts as
            // hidden.
            KeyboardStateChangingEvent?.Invoke(this, new KeyboardEventArgs(newKeyboardHeight > 0, newKeyboardHeight));
        }
    }
}

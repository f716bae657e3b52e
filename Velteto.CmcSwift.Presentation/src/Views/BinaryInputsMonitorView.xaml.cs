/*
 * Flashes the monitor panel's background whenever any binary input signal changes its IsClosed
 * state. The first non-null binding context becomes the monitor service and stays for the view's
 * lifetime. Through weak event subscriptions, connection changes on the test set service rebuild
 * the per-signal subscriptions, and each signal change drives one timed flash.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using System.Collections.Generic;
using System.ComponentModel;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Services;
using Velteto.Maui.Controls;
using System.Threading.Tasks;
using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class BinaryInputsMonitorView
{
    private IBinaryInputsMonitorService monitorService;
    private readonly List<IWeakEventProxy> weakEventProxies = new List<IWeakEventProxy>();
    private bool isAnimating;

    public BinaryInputsMonitorView()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Only the first non-null binding context is taken; later context changes are ignored.
        if (monitorService != null || BindingContext is null)
        {
            return;
        }

        monitorService = (IBinaryInputsMonitorService)BindingContext;
        WeakEvent.PropertyChanged.Add(monitorService.TestSetService, TestSetServiceOnPropertyChanged);

        // If already connected, no IsConnected change will arrive, so signals are subscribed now.
        if (monitorService.TestSetService.IsConnected)
        {
            HandleBinaryInputNotifications();
        }
    }

    private void TestSetServiceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(monitorService.TestSetService.IsConnected))
        {
            HandleBinaryInputNotifications();
        }
    }

    private void HandleBinaryInputNotifications()
    {
        // Old proxies are removed first so that reconnecting does not attach a second handler to
        // each signal.
        foreach (var weakEventProxy in weakEventProxies)
        {
            weakEventProxy.Remove();
        }
        weakEventProxies.Clear();

        // After a disconnect the proxy list stays empty, so no signal is watched.
        if (monitorService.TestSetService.IsConnected)
        {
            foreach (var binaryInputSignal in monitorService.Root.SignalPool.BinaryInputSignals)
            {
                weakEventProxies.Add(WeakEvent.PropertyChanged.Add(binaryInputSignal, BinaryInputSignalOnPropertyChanged));
            }
        }
    }

    private async void BinaryInputSignalOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(BinaryInputSignal.IsClosed) && monitorService is not null && IsVisible)
        {
            // Changes arriving during a flash are dropped, not queued.
            if (isAnimating)
                return;
            
            isAnimating = true;

            rootPanel.BackgroundColor = monitorService.TestSetService.IsExecuting ? OColors.Pomegranate35 : OColors.VeltetoBlue;
            
            await Task.Delay(460);
            
            // IsExecuting is read again after the delay, so the resting color follows the state at
            // that moment.
            rootPanel.BackgroundColor = monitorService.TestSetService.IsExecuting ? OColors.Coal10 : OColors.FrenchBlue10;

            isAnimating = false;
        }
    }
}

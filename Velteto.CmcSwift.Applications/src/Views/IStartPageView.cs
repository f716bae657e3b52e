/*
 * Start page view with an async menu toggle and close. Its display can switch to a Wring image, an
 * output configuration, the binary inputs or outputs, or the default front panel.
 */
using System.Waf.Applications;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Applications.Views;

public interface IStartPageView : IView
{
    Task ToggleMenu();

    void ShowWringImage(IAnalogOutputSignal signal, TestSetType testSetType);

    void ShowOutput(AnalogOutputConfig selectedConfig);

    void ShowBinaryInputs();

    void ShowBinaryOutputs();

    void ShowDefaultFrontPanel();

    Task CloseMenu();
}

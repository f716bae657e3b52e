/*
 * Analog outputs view with an action sheet yielding a nullable string, plus switching between a
 * signal's Wring image and the default front panel.
 */
using System.Waf.Applications;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Applications.Views;

public interface IAnalogOutputsView : IView
{
    Task<string?> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);

    void ShowWringImage(IAnalogOutputSignal signal, TestSetType testSetType);

    void ShowDefaultFrontPanel();
}

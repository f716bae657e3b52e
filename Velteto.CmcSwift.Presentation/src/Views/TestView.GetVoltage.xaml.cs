/*
 * Adds two static helpers to a nested class of the test page: one reads the analog value V from a
 * direct setting and flags whether a setting was given, the other returns a setting typed as
 * object.
 */
using System.Waf.Applications;
using Microsoft.Maui.Controls;
using Velteto.Maui.Controls;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView, System.Waf.Applications.IView, IExecutionAware
{
    private sealed partial class de
    {
        private static (IAnalogTuple, bool) GetVoltage(V1DirectSetting b)
        {
            if (b != null)
            {
                return (((VDirectSetting)b).V, true);
            }
            // A null setting gives a default tuple whose flag is false, so callers should test the
            // flag rather than the value.
            return default;
        }

        private static object AsObject(V1DirectSetting b)
        {
            object result = b;
            return result;
        }
    }
}

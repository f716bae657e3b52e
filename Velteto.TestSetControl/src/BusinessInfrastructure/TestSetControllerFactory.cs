/*
 * Public entry point that builds the internal TestSetController from a device control, a resource
 * info service and optional options, passing all three through unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using Velteto.TestSetControl.Interfaces.ITsil;
using Velteto.TestSetControl.Interfaces.IResourceManagement;
using Velteto.TestSetControl.BusinessInfrastructure.Internal;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public static class TestSetControllerFactory
    {
        public static ITestSetController Create(IDeviceControl deviceControl, IResourceInfoService resourceInfoService, TestSetControlOptions options = null)
        {
            return new TestSetController(deviceControl, resourceInfoService, options);
        }
    }
}

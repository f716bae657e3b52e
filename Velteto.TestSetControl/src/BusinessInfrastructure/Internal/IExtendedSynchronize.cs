/*
 * Extends synchronization with status access and two settable callbacks, which receive
 * GpsPtpErrors and IrigBErrors flag sets.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SynchronizeFunction;
using Velteto.TestSetControl.Core;
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal interface IExtendedSynchronize : ISynchronize, ISynchronizeStatus
    {
        Action<GpsPtpErrors> StatusUpdatePtpCallback { get; set; }
        Action<IrigBErrors> StatusUpdateIrigBCallback { get; set; }
    }
}

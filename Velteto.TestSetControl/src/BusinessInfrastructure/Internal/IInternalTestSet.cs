/*
 * Internal test set view that adds identity, the CMEP client, the log reader, device info and a
 * license tag to the public test set contract.
 */
using Velteto.TestSetControl.Core;
using System;
using System.ComponentModel;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// <summary>
    /// Internal test set interface. Used only by BL.
    /// </summary>
    internal interface IInternalTestSet :
        ITestSet,
        INotifyPropertyChanged,
        IDisposable,
        IDeviceInfoProvider
    {
        /// <summary>
        /// Same identity type that IEngine exposes.
        /// </summary>
        TestSetId TestSetId { get; }

        Velteto.TestSetControl.Interfaces.ITsil.ICmepClient TestSetClient { get; }
        Velteto.TestSetControl.Interfaces.ITsil.ILogReader LogReader { get; }

        Velteto.TestSetControl.Interfaces.ITsil.IDeviceInfo DeviceInfo { get; }
        String LicenseTag { get; }

        void Run();
    }
}

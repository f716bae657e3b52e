/*
 * Builds the adapter behind IDeviceControl; both the external device control and the error
 * callback may be null.
 */
using Velteto.TestSetControl.Interfaces.ITsil;
using System;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter;

public static class DeviceControlFactory
{
	public static IDeviceControl Create(IExternalDeviceControl externalDeviceControl = null, Action<Exception> errorCallback = null)
	{
		return new DeviceControlAdapter(externalDeviceControl, errorCallback);
	}
}

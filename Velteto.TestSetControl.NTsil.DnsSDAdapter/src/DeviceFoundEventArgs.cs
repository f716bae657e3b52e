using System;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter;

/// <summary>
/// Device found event args
/// </summary>
public class DeviceFoundEventArgs : EventArgs
{
	public DeviceFoundEventArgs(DeviceInfoDto deviceInfo)
	{
		DeviceInfo = deviceInfo;
	}

	public DeviceInfoDto DeviceInfo { get; }
}

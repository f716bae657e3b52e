/*
 * Turns a resolved DNS-SD service into a DeviceInfoDto and filters its addresses. IsCompatible
 * accepts only IPv4 or IPv6 addresses that are not the wildcard, and Create fills each field from
 * a TXT key.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter;

internal static class DeviceDiscoveryHelper
{
	private const string keyModel = "type";
	private const string keySerial = "serial";
	private const string keyMinClientVersion = "min_client_ver";
	private const string keyVersion = "version";
	private const string keyName = "fname";
	private const string options = "options";

	public static bool IsCompatible(IPAddress ipAddress)
	{
		return (ipAddress.AddressFamily == AddressFamily.InterNetwork && !IPAddress.Any.Equals(ipAddress)) ||
			(ipAddress.AddressFamily == AddressFamily.InterNetworkV6 && !IPAddress.IPv6Any.Equals(ipAddress));
	}

	public static DeviceInfoDto Create(string deviceId, IPAddress ipAddress, IReadOnlyDictionary<string, string> description)
	{
		string TryGet(string key)
		{
			bool valid = description.TryGetValue(key, out string value);
			// A missing key or a null value both give an empty string: for example, a description
			// without "serial" gives SerialNumber "". The NIC name is always "ETH".
			return valid ? value ?? "" : "";
		}

		return new DeviceInfoDto(deviceId,
			Model: TryGet(keyModel),
			SerialNumber: TryGet(keySerial),
			NicName: "ETH",
			IPAddress: ipAddress,
			MinClientVersion: TryGet(keyMinClientVersion),
			SoftwareVersion: TryGet(keyVersion),
			Name: TryGet(keyName),
			DeviceOptions: TryGet(options));
	}
}

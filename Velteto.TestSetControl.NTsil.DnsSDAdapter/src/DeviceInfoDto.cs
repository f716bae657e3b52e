/*
 * Carries one device's identity, NIC and IP address, version strings, and optional name and
 * options.
 */
using System.Net;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter;

public record DeviceInfoDto(
    string DeviceId,
    string Model,
    string SerialNumber,
    string NicName,
    IPAddress IPAddress,
    string MinClientVersion,
    string SoftwareVersion,
    string? Name,
    string? DeviceOptions);

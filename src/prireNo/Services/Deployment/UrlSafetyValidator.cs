using System.Net;
using System.Net.Sockets;

namespace prireNo.Services.Deployment;

/// <summary>
/// Decides which addresses the server-side HTTP step must not connect to.
/// </summary>
public static class UrlSafetyValidator
{
    /// <summary>
    /// Returns true for loopback, private, link-local (including cloud metadata 169.254.169.254) and unique-local addresses.
    /// </summary>
    public static bool IsDisallowedAddress(IPAddress address)
    {
        ArgumentNullException.ThrowIfNull(address);
        if (address.IsIPv4MappedToIPv6)
        {
            address = address.MapToIPv4();
        }

        var bytes = address.GetAddressBytes();
        if (address.AddressFamily == AddressFamily.InterNetwork)
        {
            return bytes[0] == 127
                || bytes[0] == 10
                || (bytes[0] == 172 && (bytes[1] & 0xF0) == 16)
                || (bytes[0] == 192 && bytes[1] == 168)
                || (bytes[0] == 169 && bytes[1] == 254);
        }

        return IPAddress.IPv6Loopback.Equals(address)
            || (bytes[0] & 0xFE) == 0xFC
            || (bytes[0] == 0xFE && (bytes[1] & 0xC0) == 0x80);
    }
}

using System.Security.Cryptography;
using System.Text;
using prireNo.DataProtection;

namespace prireNo.Services;

/// <summary>
/// Protects the database connection string in appsettings.json with DPAPI (machine scope); a protected value
/// carries a prefix so that it is told apart from a plaintext one.
/// </summary>
public static class ConnectionStringProtection
{
    private const string Prefix = "dpapi:";

    public static bool IsProtected(string? connectionString)
        => connectionString?.StartsWith(Prefix, StringComparison.Ordinal) == true;

    public static string Encrypt(string connectionString)
        => Prefix + Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(connectionString), null, DataProtectionScope.LocalMachine));

    public static string Decrypt(string protectedConnectionString)
        => DataProtectionUtility.DecryptMasterKeyViaDPAPI(protectedConnectionString[Prefix.Length..]);
}

// Stand-in for Windows DPAPI (System.Security.Cryptography.ProtectedData). On Windows it hands on to the real DPAPI;
// elsewhere it seals the data with AES-GCM under a machine key file created on first use (mode 0600), the optional
// entropy bound in as associated data. A wrong key or altered bytes throw CryptographicException, as DPAPI does.
using System.Security.Cryptography;

namespace prireNo;

public static class ProtectedData
{
    private const int NonceSize = 12;
    private const int TagSize = 16;

    private static readonly string MachineKeyPath = Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create),
        "pelvaRia", "dpapi-machine.key");

    public static byte[] Protect(byte[] userData, byte[]? optionalEntropy, DataProtectionScope scope)
    {
        if (OperatingSystem.IsWindows())
        {
            return System.Security.Cryptography.ProtectedData.Protect(userData, optionalEntropy, scope);
        }

        var sealedData = new byte[NonceSize + TagSize + userData.Length];
        var nonce = sealedData.AsSpan(0, NonceSize);
        RandomNumberGenerator.Fill(nonce);
        using var aes = new AesGcm(GetMachineKey(), TagSize);
        aes.Encrypt(nonce, userData, sealedData.AsSpan(NonceSize + TagSize), sealedData.AsSpan(NonceSize, TagSize), optionalEntropy);
        return sealedData;
    }

    public static byte[] Unprotect(byte[] encryptedData, byte[]? optionalEntropy, DataProtectionScope scope)
    {
        if (OperatingSystem.IsWindows())
        {
            return System.Security.Cryptography.ProtectedData.Unprotect(encryptedData, optionalEntropy, scope);
        }

        if (encryptedData.Length < NonceSize + TagSize)
        {
            throw new CryptographicException("The data is not protected data.");
        }
        var plaintext = new byte[encryptedData.Length - NonceSize - TagSize];
        using var aes = new AesGcm(GetMachineKey(), TagSize);
        aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize),
            encryptedData.AsSpan(NonceSize, TagSize), plaintext, optionalEntropy);
        return plaintext;
    }

    private static byte[] GetMachineKey()
    {
        if (!File.Exists(MachineKeyPath))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(MachineKeyPath)!);
            try
            {
                using var file = new FileStream(MachineKeyPath, new FileStreamOptions
                {
                    Mode = FileMode.CreateNew,
                    Access = FileAccess.Write,
                    UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite
                });
                file.Write(RandomNumberGenerator.GetBytes(32));
            }
            catch (IOException) when (File.Exists(MachineKeyPath))
            {
                // another process created it first
            }
        }
        return File.ReadAllBytes(MachineKeyPath);
    }
}

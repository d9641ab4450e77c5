using System.Security.Cryptography;
using prireNo.DataProtection;

namespace prireNo.Tests;

public class DataProtectionTests
{
    [Fact]
    public void ValueEncryptedUnderProtectedMasterKeyDecryptsAndTamperingIsRefused()
    {
        var masterKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        var protectedMasterKey = Convert.ToBase64String(
            ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(masterKey), null, DataProtectionScope.LocalMachine));
        var encryption = new EncryptionService(Convert.FromBase64String(masterKey));
        var iv = encryption.GenerateIV();
        var ciphertext = encryption.Encrypt("s3cret value", iv);

        var recoveredKey = DataProtectionUtility.DecryptMasterKeyViaDPAPI(protectedMasterKey);
        var decryption = new EncryptionService(Convert.FromBase64String(recoveredKey));
        Assert.Equal("s3cret value", decryption.Decrypt(ciphertext, iv));

        var tampered = Convert.FromBase64String(ciphertext);
        tampered[0] ^= 1;
        Assert.ThrowsAny<Exception>(() => decryption.Decrypt(Convert.ToBase64String(tampered), iv));
        var tamperedKey = Convert.FromBase64String(protectedMasterKey);
        tamperedKey[^1] ^= 1;
        Assert.ThrowsAny<CryptographicException>(() => DataProtectionUtility.DecryptMasterKeyViaDPAPI(Convert.ToBase64String(tamperedKey)));
    }
}

using System.Security.Cryptography;
using prireNo.DataProtection;

namespace prireNo.Tests;

public class DataProtectionTests
{
    [Fact]
    public void ValueEncryptedUnderMasterKeyDecryptsAndTamperingIsRefused()
    {
        var encryption = new EncryptionService(RandomNumberGenerator.GetBytes(32));
        var iv = encryption.GenerateIV();
        var ciphertext = encryption.Encrypt("s3cret value", iv);

        Assert.Equal("s3cret value", encryption.Decrypt(ciphertext, iv));
        var tampered = Convert.FromBase64String(ciphertext);
        tampered[0] ^= 1;
        Assert.ThrowsAny<Exception>(() => encryption.Decrypt(Convert.ToBase64String(tampered), iv));
    }
}

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using System.Text;

namespace prireNo.DataProtection
{
    /// <summary>
    /// Provides AES-GCM encryption and decryption using BouncyCastle.
    /// </summary>
    public class EncryptionService
    {
        private static readonly string ALGORITHM = "AES";
        private static readonly string CIPHER = "AES/GCM/NoPadding";

        private readonly byte[] key;

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptionService"/> class.
        /// </summary>
        /// <param name="key">AES key as byte array.</param>
        public EncryptionService(byte[] key)
        {
            this.key = key;
        }

        /// <summary>
        /// Generates a random IV.
        /// </summary>
        /// <returns>Base64-encoded IV string.</returns>
        public string GenerateIV()
        {
            byte[] iv = new byte[12]; // 12-byte IV as recommended for GCM
            SecureRandom.GetInstance("SHA1PRNG").NextBytes(iv);
            return Encoding.UTF8.GetString(Base64.Encode(iv));
        }

        /// <summary>
        /// Encrypts plaintext using AES-GCM with the given Base64 IV.
        /// </summary>
        /// <param name="plaintext">Text to encrypt.</param>
        /// <param name="iv">Base64 encoded IV.</param>
        /// <returns>Base64 encoded ciphertext.</returns>
        public string Encrypt(string plaintext, string iv)
        {
            byte[] plainBytes = Encoding.UTF8.GetBytes(plaintext);
            IBufferedCipher cipher = CreateCipher(iv, true);

            byte[] encrypted = cipher.DoFinal(plainBytes);
            return Encoding.UTF8.GetString(Base64.Encode(encrypted));
        }

        /// <summary>
        /// Decrypts ciphertext using AES-GCM with the given Base64 IV.
        /// </summary>
        /// <param name="ciphertext">Base64 encoded encrypted text.</param>
        /// <param name="iv">Base64 encoded IV.</param>
        /// <returns>Decrypted plaintext.</returns>
        public string Decrypt(string ciphertext, string iv)
        {
            byte[] cipherBytes = Base64.Decode(ciphertext);
            IBufferedCipher cipher = CreateCipher(iv, false);

            byte[] plainBytes = cipher.DoFinal(cipherBytes);
            return Encoding.UTF8.GetString(plainBytes);
        }

        /// <summary>
        /// Creates and initializes a cipher object.
        /// </summary>
        private IBufferedCipher CreateCipher(string iv, bool encrypt)
        {
            var keyParam = ParameterUtilities.CreateKeyParameter(ALGORITHM, key);
            var ivBytes = Base64.Decode(iv);
            var keyIV = new ParametersWithIV(keyParam, ivBytes);
            IBufferedCipher cipher = CipherUtilities.GetCipher(CIPHER);
            cipher.Init(encrypt, keyIV);
            return cipher;
        }
    }
}

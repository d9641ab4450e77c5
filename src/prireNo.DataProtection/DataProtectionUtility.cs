using System;
using System.Security.Cryptography;
using System.Text;

namespace prireNo.DataProtection
{
    public static class DataProtectionUtility
    {
        /// <summary>
        /// Decrypts a DPAPI-encrypted key.
        /// </summary>
        /// <param name="dpapiEncryptedMasterKey">Base64 string of the encrypted key.</param>
        /// <returns>The decrypted plaintext (e.g. Base64).</returns>
        public static string DecryptMasterKeyViaDPAPI(string dpapiEncryptedMasterKey)
        {
            byte[] protectedBytes = Convert.FromBase64String(dpapiEncryptedMasterKey);

            byte[] decryptedBytes = ProtectedData.Unprotect(
                protectedBytes,
                null,
                DataProtectionScope.LocalMachine
            );

            return Encoding.UTF8.GetString(decryptedBytes);
        }
    }
}

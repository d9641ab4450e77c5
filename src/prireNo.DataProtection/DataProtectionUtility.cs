using System;
using System.Security.Cryptography;
using System.Text;

namespace prireNo.DataProtection
{
    public static class DataProtectionUtility
    {
        /// <summary>
        /// Entschlüsselt einen DPAPI-verschlüsselten Schlüssel.
        /// </summary>
        /// <param name="dpapiEncryptedMasterKey">Base64-String des verschlüsselten Schlüssels.</param>
        /// <returns>Der unverschlüsselte Klartext (z. B. Base64).</returns>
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

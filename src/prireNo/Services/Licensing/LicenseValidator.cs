using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using System;
using System.Text;

namespace prireNo.Services.Licensing
{
    public class LicenseValidator
    {
        /// <summary>
        /// Returns false for a blank or non-base64 signature instead of throwing. Otherwise it
        /// verifies documentToVerify as UTF-8 bytes.
        /// </summary>
        public bool ValidateLicenseSignature(string documentToVerify, string signature)
        {
            if (string.IsNullOrWhiteSpace(signature))
                return false;

            byte[] signatureBytes;
            try
            {
                signatureBytes = Convert.FromBase64String(signature);
            }
            catch (FormatException)
            {
                // A corrupt/truncated stored license is treated as an invalid signature,
                // not a 500 (mirrors the malformed-JSON handling in LicenseService).
                return false;
            }

            // BouncyCastle's ECDSA verifier expects a DER-encoded (r, s) sequence, not raw
            // concatenated r and s values.
            string signingAlgorithm = "SHA-256withECDSA";

            // Public key of the license-signing keypair.
            // Rotating the keypair invalidates every previously issued signed license.
            var publicKeyBase64 = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAE/y8iPSXgfTB2DXlA/SJ0AICzGPAOcwKbkL4EldhtS6NuZ7/Y7XunEafQlPvkmGlDZclLk0PXyuE+H4TxF+Veew==";
            var publicKeyBytes = Convert.FromBase64String(publicKeyBase64);
            // The key text is a DER SubjectPublicKeyInfo structure, which PublicKeyFactory parses.
            AsymmetricKeyParameter publicKeyParameter = PublicKeyFactory.CreateKey(publicKeyBytes);

            ISigner signer = SignerUtilities.GetSigner(signingAlgorithm);
            // false selects verification mode.
            signer.Init(false, publicKeyParameter);

            var dataToVerifyBytes = Encoding.UTF8.GetBytes(documentToVerify);
            signer.BlockUpdate(dataToVerifyBytes, 0, dataToVerifyBytes.Length);

            bool isValid = signer.VerifySignature(signatureBytes);

            return isValid;
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Microsoft.AspNetCore.Http;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;

namespace prireNo.Services.Certificate
{
    public class CertificateService
    {
        // Off Windows the machine store is read-only, so the server keeps its certificate in the user's store.
        private static readonly StoreLocation Location = OperatingSystem.IsWindows() ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;

        public X509Certificate2 GenerateCertificate(string subject)
        {
            // Generating Random Numbers  
            var random = new SecureRandom();

            // The Certificate Generator  
            var certificateGenerator = new X509V3CertificateGenerator();

            // Serial Number  
            var serialNumber = BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.ValueOf(Int64.MaxValue), random);
            certificateGenerator.SetSerialNumber(serialNumber);

            // SubjectAlternativeName

            var generalName = new GeneralName(GeneralName.Rfc822Name, "contact@certificates.example");
            var generalNames = new GeneralNames(generalName);
            certificateGenerator.AddExtension(X509Extensions.SubjectAlternativeName, false, generalNames);


            // Issuer and Subject Name  
            var subjectDN = new X509Name($"C=SE, O=pelvaRia, CN={subject}");
            var issuerDN = new X509Name($"C=SE, O=pelvaRia, CN={subject}");
            certificateGenerator.SetIssuerDN(issuerDN);
            certificateGenerator.SetSubjectDN(subjectDN);

            // Valid For  
            var notBefore = DateTime.UtcNow.Date;
            var notAfter = notBefore.AddYears(100);

            certificateGenerator.SetNotBefore(notBefore);
            certificateGenerator.SetNotAfter(notAfter);

            // Subject Public Key  
            var keyGenerationParameters = new KeyGenerationParameters(random, 2048);

            var keyPairGenerator = new RsaKeyPairGenerator();
            keyPairGenerator.Init(keyGenerationParameters);
            var subjectKeyPair = keyPairGenerator.GenerateKeyPair();

            certificateGenerator.SetPublicKey(subjectKeyPair.Public);

            // Generating the Certificate  
            var issuerKeyPair = subjectKeyPair;
            var signatureFactory = new Asn1SignatureFactory("SHA256WithRSA", issuerKeyPair.Private);

            // selfsign certificate  
            var certificate = certificateGenerator.Generate(signatureFactory);

            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry(subject ?? "", new AsymmetricKeyEntry(subjectKeyPair.Private), new[] { new X509CertificateEntry(certificate) });
            var password = Guid.NewGuid().ToString("x");

            using var ms = new MemoryStream();
            store.Save(ms, password.ToCharArray(), random);
            return new X509Certificate2(ms.ToArray(), password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
        }

        public void SaveCertificate(X509Certificate2 certificate)
        {
            var store = new X509Store("pelvaRia", Location);
            store.Open(OpenFlags.MaxAllowed);
            store.RemoveRange(store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, certificate.Subject, false));
            store.Add(certificate);
            store.Close();
        }

        public X509Certificate2? LoadCertificate(string subject)
        {
            using var store = new X509Store("pelvaRia", Location);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
            }
            catch (CryptographicException)
            {
                return null; // the store does not exist before the first certificate is saved
            }

            if (store.IsOpen)
            {
                var certCollection = store.Certificates.Find(X509FindType.FindBySubjectName, subject, false);

                if (certCollection.Count > 0)
                {
                    // Check if it has private key and can be accessed (not readonly)
                    if (certCollection[0].HasPrivateKey)
                    {
                        try
                        {
                            // Test if we can access the private key, which requires write permissions
                            using (var rsa = certCollection[0].GetRSAPrivateKey())
                            {
                                // If we can access it and it's not null, the key is valid and accessible
                                if (rsa != null)
                                {
                                    return certCollection[0];
                                }
                            }
                        }
                        catch (CryptographicException)
                        {
                            // Certificate has readonly private key or key store provider doesn't match
                            return null;
                        }
                    }
                    else
                    {
                        // Certificate exists but has no private key
                        return null;
                    }
                }

                store.Close();
            }

            return null;
        }

        /// <summary>
        /// Checks if the certificate exists but has an inaccessible private key (e.g., readonly key)
        /// </summary>
        public bool HasCertificateWithInaccessibleKey(string subject)
        {
            try
            {
                var store = new X509Store("pelvaRia", Location);
                store.Open(OpenFlags.OpenExistingOnly);

                if (store.IsOpen)
                {
                    var certCollection = store.Certificates.Find(X509FindType.FindBySubjectName, subject, false);
                    store.Close();

                    if (certCollection.Count > 0 && certCollection[0].HasPrivateKey)
                    {
                        try
                        {
                            using (var rsa = certCollection[0].GetRSAPrivateKey())
                            {
                                return rsa == null;
                            }
                        }
                        catch (CryptographicException)
                        {
                            return true; // Key exists but is inaccessible
                        }
                    }
                }
            }
            catch
            {
                // If we can't determine, assume no inaccessible key exists
            }

            return false;
        }
    }
}

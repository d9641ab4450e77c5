using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace prireNo.Models.CertificateLibrary
{
    public class CertificateMetadata
    {
        /// <summary>
        /// Either "PEM" or "PKCS#12". Drives the per-format flow at deploy time on the agent.
        /// </summary>
        public string DataFormat { get; set; } = string.Empty;

        public bool HasPrivateKey { get; set; }

        public CertificateValidity Validity { get; set; } = new();

        /// <summary>
        /// Metadata for the leaf certificate (the one the user uploaded). For Pem
        /// uploads this is the public cert; for pfx uploads this is the first
        /// certificate in the bundle.
        /// </summary>
        public CertificateInfo RootCertificate { get; set; } = new();

        /// <summary>
        /// Metadata for every certificate in the bundle, leaf first then in chain order.
        /// The Certificate-details UI tabs through these.
        /// </summary>
        public List<CertificateInfo> CertificateChain { get; set; } = new();
    }

    public class CertificateInfo
    {
        public int Version { get; set; }
        public string SerialNumber { get; set; }
        public string SignatureAlgorithm { get; set; }
        public DateTimeOffset NotBefore { get; set; }
        public DateTimeOffset NotAfter { get; set; }
        public string SubjectName { get; set; }
        public string IssuerName { get; set; }
        public string Thumbprint { get; set; }
        public List<string> SubjectAlternativeNames { get; set; } = new();
    }

    public class CertificateValidity
    {
        public DateTimeOffset NotBefore { get; set; }
        public DateTimeOffset NotAfter { get; set; }
    }

    public class CertificatePayload
    {
        public string Description { get; set; }

        /// <summary>Base64-encoded bytes (either ASCII PEM bytes or raw PFX bytes per the metadata's DataFormat).</summary>
        public string EncryptedCertificate { get; set; } = string.Empty;

        /// <summary>Encrypted PFX password, present only when the PFX itself is passworded.</summary>
        public string EncryptedPassword { get; set; }

        public CertificateMetadata Metadata { get; set; } = new();
    }

    public class CertificateUploadModel
    {
        [MaxLength(200)]
        public string Name { get; set; }

        public string Description { get; set; }

        public IFormFile CertificateFile { get; set; }

        public string CertificateText { get; set; }

        public string Password { get; set; }

        public string AvailableInEnvironments { get; set; }

        public bool CreateSelfSigned { get; set; }

        public string CommonName { get; set; }

        public string EllipticCurve { get; set; }

        [Range(1, 100)]
        public int? ValidityYears { get; set; }
    }
}

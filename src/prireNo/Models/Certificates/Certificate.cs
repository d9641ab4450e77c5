/*
 * Holds a certificate's name, thumbprint, signature algorithm and expiration date as plain
 * settable properties.
 */
using System;

namespace prireNo.Models.Certificates
{
    public class Certificate
    {
        public string Name { get; set; }
        public string Thumbprint { get; set; }
        public string SignatureAlgorithm { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}

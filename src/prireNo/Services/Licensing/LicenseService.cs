/*
 * Loads the single 'license' configuration row, deserializes it and returns a ValidatedLicense.
 * Every failure path (missing row, blank text, bad JSON, a null result) returns non-compliant with
 * no license. Otherwise the signature is removed, the license is serialized again and that text is
 * checked with LicenseValidator. Compliance also requires NotAfter not to have passed unless the
 * license is perpetual.
 */
using prireNo.Data.Models;
using prireNo.Models.License;
using Microsoft.EntityFrameworkCore;
using Serilog;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace prireNo.Services.Licensing
{
    public class LicenseService : ILicenseService
    {
        private readonly pelvariaContext _context;

        public LicenseService(pelvariaContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns the stored license with its compliance flag.
        /// </summary>
        /// <remarks>
        /// A missing, empty or malformed 'license' configuration row is treated as
        /// non-compliant; the empty and malformed cases are logged.
        /// </remarks>
        public async Task<ValidatedLicense> GetValidatedLicenseAsync()
        {
            var configuration = await _context.Configurations.FirstOrDefaultAsync(x => x.Item.Equals("license"));

            if (configuration is null)
                return new ValidatedLicense { IsCompliant = false, License = null };

            if (string.IsNullOrWhiteSpace(configuration.Json))
            {
                Log.Warning("License configuration row is present but empty. Treating as non-compliant. " +
                            "To reseed the free Community license, delete the row where item = 'license' and restart the service.");
                return new ValidatedLicense { IsCompliant = false, License = null };
            }

            License? license;
            try
            {
                // Only JsonException is caught here; any other exception from deserialization
                // propagates to the caller.
                license = JsonSerializer.Deserialize<License>(configuration.Json);
            }
            catch (JsonException ex)
            {
                Log.Warning(ex, "License configuration row contains malformed JSON. Treating as non-compliant.");
                return new ValidatedLicense { IsCompliant = false, License = null };
            }

            if (license is null)
            {
                Log.Warning("License configuration row deserialized to null. Treating as non-compliant.");
                return new ValidatedLicense { IsCompliant = false, License = null };
            }

            var signature = license.Signature;
            // Signature is cleared on the same object that is returned in License, so callers
            // always receive the license with Signature set to null.
            license.Signature = null;
            // The verified bytes are this re-serialization with default options. Changing
            // License's properties or their order changes the text and so fails the signatures of
            // licenses already issued.
            var licenseJson = JsonSerializer.Serialize(license);

            // The signature covers the license without its signature property.
            // Perpetual licenses do not expire; a lapsed maintenance window is
            // reported through ValidatedLicense.MaintenanceExpired.
            var validator = new LicenseValidator();
            var isValid = validator.ValidateLicenseSignature(licenseJson, signature);
            var perpetual = license.Perpetual ?? false;
            // A null Perpetual counts as false. For example, NotAfter set to yesterday with
            // Perpetual null gives notExpired false, so IsCompliant is false even when the
            // signature is valid.
            var notExpired = perpetual || license.NotAfter >= DateTime.UtcNow;

            // MaintenanceExpired can only be true for perpetual licenses; for term licenses it is
            // always false.
            return new ValidatedLicense
            {
                IsCompliant = isValid && notExpired,
                License = license,
                MaintenanceExpired = perpetual && license.MaintenanceUntil.HasValue
                                     && license.MaintenanceUntil.Value < DateTime.UtcNow
            };
        }
    }
}

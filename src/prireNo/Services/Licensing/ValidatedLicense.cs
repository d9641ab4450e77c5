using prireNo.Models.License;

namespace prireNo.Services.Licensing
{
    public class ValidatedLicense
    {
        /// <summary>
        /// True only when the signature verifies and the license is perpetual or not past NotAfter.
        /// </summary>
        public bool IsCompliant { get; set; }
        public License? License { get; set; }
        /// <summary>
        /// True when the license is perpetual and its maintenance window
        /// (MaintenanceUntil) is in the past. Compliance is not affected by this flag.
        /// </summary>
        public bool MaintenanceExpired { get; set; }
    }
}

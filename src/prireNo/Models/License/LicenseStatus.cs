using System;

namespace prireNo.Models.License
{
    public class LicenseStatus
    {
        /// <summary>
        /// Non-nullable, so a community edition status still carries a DateTime value. Check
        /// IsCommunity before showing it.
        /// </summary>
        public DateTime NotAfter { get; set; }
        /// <summary>
        /// Set independently of the count and limit fields; nothing in this class derives it from
        /// them.
        /// </summary>
        public bool IsCompliant { get; set; }
        public int? MaxProjects { get; set; }
        public int? MaxDeploymentTargets { get; set; }
        /// <summary>
        /// Compare with the nullable limits only when they have a value. For example, 12 projects
        /// against MaxProjects 10 is 2 over.
        /// </summary>
        public int CurrentProjectCount { get; set; }
        public int CurrentTargetCount { get; set; }

        /// <summary>
        /// Friendly tier name lifted from the signed tier claim.
        /// Null when the signed claim is missing.
        /// </summary>
        public string LicenseType { get; set; }

        /// <summary>The end-customer company the license is issued to. Null when the signed CompanyName claim was absent.</summary>
        public string CompanyName { get; set; }

        /// <summary>True when the signed license is perpetual. False = fixed maintenance window.</summary>
        public bool IsPerpetual { get; set; }

        /// <summary>
        /// Last day of covered update availability. Always populated for new licenses
        /// (for perpetual it equals NotAfter; for fixed it's MaintenanceUntil from the
        /// signed claim). Null only for pre-v2.0 fixed licenses that didn't include a
        /// maintenance window.
        /// </summary>
        public DateTime? MaintenanceUntil { get; set; }

        /// <summary>True when MaintenanceUntil is past. False if not applicable (perpetual) or still within the update window.</summary>
        public bool MaintenanceExpired { get; set; }

        /// <summary>
        /// True when this server is running in community edition (no license
        /// installed). Drives the About-dialog's special-case copy and any
        /// edition-gated UI banners.
        /// </summary>
        public bool IsCommunity { get; set; }

        /// <summary>
        /// Current-term renewal price read from the signed renewal price
        /// claim. Null on licenses issued before this claim was added.
        /// </summary>
        public int? RenewalPriceUsd { get; set; }
    }
}

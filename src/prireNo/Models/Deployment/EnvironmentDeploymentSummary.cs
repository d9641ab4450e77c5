using System;
using System.Collections.Generic;

namespace prireNo.Models.Deployment
{
    /// <summary>
    /// Per-environment summary rendered in the Releases &gt; Status grid:
    /// what's in this env now + nearest-past undeployed releases in the
    /// same project.
    /// </summary>
    public class EnvironmentDeploymentSummary
    {
        public int EnvironmentId { get; set; }
        /// <summary>
        /// Defaults to empty, so the grid never receives a null name.
        /// </summary>
        public string EnvironmentName { get; set; } = string.Empty;

        /// <summary>Most recent deployment in this env (success or not). Null if none.</summary>
        public DeploymentSummaryEntry LatestDeployment { get; set; }

        /// <summary>Most recent successful deployment in this env. Null if none.</summary>
        public DeploymentSummaryEntry LatestSuccessfulDeployment { get; set; }

        /// <summary>
        /// Releases in the SAME project that were never deployed to this environment,
        /// ordered most-recent first.
        /// "Nearest in the past" per the Releases &gt; Status design.
        /// </summary>
        public List<UndeployedReleaseSummary> RecentUndeployedReleases { get; set; } = new();
    }

    /// <summary>
    /// The same shape serves both latest and latest-successful entries. When the latest deployment
    /// succeeded, both point at the same DeploymentId.
    /// </summary>
    public class DeploymentSummaryEntry
    {
        public int DeploymentId { get; set; }
        public int ReleaseId { get; set; }
        public int ProjectId { get; set; }
        public string ReleaseVersion { get; set; } = string.Empty;
        public DateTimeOffset DeploymentCreated { get; set; }

        /// <summary>
        /// Task state shipped as the enum's name for client display ("Success", "Failed", etc.).
        /// </summary>
        public string TaskState { get; set; } = string.Empty;
    }

    /// <summary>
    /// Carries no deployment data, since by definition the release has none in this environment.
    /// </summary>
    public class UndeployedReleaseSummary
    {
        public int ReleaseId { get; set; }
        public string ReleaseVersion { get; set; } = string.Empty;
        public DateTimeOffset Created { get; set; }
    }
}

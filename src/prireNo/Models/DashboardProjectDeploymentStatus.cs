namespace prireNo.Models;
// Represents the latest deployment status for a project and environment
public class DashboardProjectDeploymentStatus
{
    // Project information
    public int ProjectId { get; set; }
    /// <summary>
    /// Names may be null, unlike the ids, which default to zero.
    /// </summary>
    public string? ProjectName { get; set; }

    // Project group
    public int ProjectGroupId { get; set; }
    public string? ProjectGroupName { get; set; }

    // Deployment information
    public int DeploymentId { get; set; }
    /// <summary>
    /// DateTimeOffset keeps the offset, so values compare by instant across zones.
    /// </summary>
    public DateTimeOffset DeploymentCreated { get; set; }

    // Environment information
    public string? EnvironmentName { get; set; }
    public int EnvironmentId { get; set; }

    // Release information
    public string? ReleaseVersion { get; set; }
    public int ReleaseId { get; set; }

    // Latest task state for the deployment
    public string? TaskState { get; set; }
}

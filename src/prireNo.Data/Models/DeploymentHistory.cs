using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// The history row of a deployment, kept when the deployment itself changes.
/// </summary>
[Table("DeploymentHistory")]
public class DeploymentHistory
{
    public int Id { get; set; }
    public int DeploymentId { get; set; }
    public int ProjectId { get; set; }
    public int ReleaseId { get; set; }
    public int EnvironmentId { get; set; }
    public string ReleaseVersion { get; set; } = string.Empty;
    public string? DeployedBy { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public DateTimeOffset QueuedOn { get; set; }
    public int TaskId { get; set; }
    public string TaskState { get; set; } = string.Empty;
    public DateTimeOffset? CompletedOn { get; set; }
    public Deployment Deployment { get; set; } = null!;
    public Project Project { get; set; } = null!;
}

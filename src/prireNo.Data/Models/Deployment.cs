using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A deployment of a release to an environment.
/// </summary>
[Table("Deployment")]
public class Deployment
{
    public int Id { get; set; }
    public int ProjectId { get; set; }
    public int EnvironmentId { get; set; }
    public int ReleaseId { get; set; }
    public int TaskId { get; set; }
    public string Json { get; set; } = string.Empty;
    public DateTimeOffset Created { get; set; }
    public string? CreatedBy { get; set; }
    public Environment Environment { get; set; } = null!;
    public Project Project { get; set; } = null!;
    public Release Release { get; set; } = null!;
    public Task Task { get; set; } = null!;
    public ICollection<DeploymentHistory> DeploymentHistories { get; set; } = new List<DeploymentHistory>();
}

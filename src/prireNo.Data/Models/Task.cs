using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A queued or running server task (deployment, health check, archive, e-mail).
/// </summary>
[Table("Task")]
public class Task
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string State { get; set; } = string.Empty;
    public DateTimeOffset Queued { get; set; }
    public DateTimeOffset? Started { get; set; }
    public DateTimeOffset? Completed { get; set; }
    public int DurationInSeconds { get; set; }
    public string? ErrorDetails { get; set; }
    public string? Json { get; set; }
    public int? ProjectId { get; set; }
    public int? EnvironmentId { get; set; }
    public ICollection<Deployment> Deployments { get; set; } = new List<Deployment>();
}

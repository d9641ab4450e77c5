using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A deployable project.
/// </summary>
[Table("Project")]
public class Project
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int ProjectGroupId { get; set; }
    public int ProgressionId { get; set; }
    public string? Logo { get; set; }
    public DateTimeOffset Created { get; set; }
    public string? CreatedBy { get; set; }
    public ProjectGroup? ProjectGroup { get; set; }
    public Progression? Progression { get; set; }
    public ICollection<Deployment> Deployments { get; set; } = new List<Deployment>();
    public ICollection<DeploymentHistory> DeploymentHistories { get; set; } = new List<DeploymentHistory>();
    public ICollection<Process> Processes { get; set; } = new List<Process>();
    public ICollection<Release> Releases { get; set; } = new List<Release>();
}

using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A release of a project, with the process and variables snapshotted when it was created.
/// </summary>
[Table("Release")]
public class Release
{
    public int Id { get; set; }
    public int ProjectId { get; set; }
    public string Version { get; set; } = string.Empty;
    public string? ReleaseNotes { get; set; }
    public string Json { get; set; } = string.Empty;
    public string? ProcessSnapshotJson { get; set; }
    public string? VariableSnapshotJson { get; set; }
    public DateTimeOffset Created { get; set; }
    public string? CreatedBy { get; set; }
    public Project Project { get; set; } = null!;
    public ICollection<Deployment> Deployments { get; set; } = new List<Deployment>();
}

using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// The deployment process of a project, stored as JSON.
/// </summary>
[Table("Process")]
public class Process
{
    public int Id { get; set; }
    public int ProjectId { get; set; }
    public string Json { get; set; } = string.Empty;
    public DateTimeOffset Created { get; set; }
    public string? CreatedBy { get; set; }
    public Project Project { get; set; } = null!;
}

using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A manual intervention step of a deployment, awaiting or given approval.
/// </summary>
[Table("ManualIntervention")]
public class ManualIntervention
{
    public int Id { get; set; }
    public int TaskId { get; set; }
    public int ProjectId { get; set; }
    public string StepName { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public DateTimeOffset? CompletedOn { get; set; }
    public string? CompletedBy { get; set; }
    public string? Notes { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
}

using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// The order of environments that a project's releases progress through, stored as JSON.
/// </summary>
[Table("Progression")]
public class Progression
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string Json { get; set; } = string.Empty;
    public DateTimeOffset CreatedOn { get; set; }
    public ICollection<Project> Projects { get; set; } = new List<Project>();
}

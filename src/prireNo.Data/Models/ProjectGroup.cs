using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A named group of projects.
/// </summary>
[Table("ProjectGroup")]
public class ProjectGroup
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public ICollection<Project> Projects { get; set; } = new List<Project>();
}

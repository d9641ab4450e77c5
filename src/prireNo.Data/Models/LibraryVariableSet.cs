using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A reusable set of variables that projects can link.
/// </summary>
[Table("LibraryVariableSet")]
public class LibraryVariableSet
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public DateTimeOffset UpdatedOn { get; set; }
    public ICollection<ProjectLibraryVariableSetLink> ProjectLinks { get; set; } = new List<ProjectLibraryVariableSetLink>();
}

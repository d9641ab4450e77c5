using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// Links a library variable set to a project, in the order it is applied.
/// </summary>
[Table("ProjectLibraryVariableSetLink")]
public class ProjectLibraryVariableSetLink
{
    public int ProjectId { get; set; }
    public int LibraryVariableSetId { get; set; }
    public int SortOrder { get; set; }
    public Project Project { get; set; } = null!;
    public LibraryVariableSet LibraryVariableSet { get; set; } = null!;
}

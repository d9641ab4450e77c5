/*
 * Contracts for shared variable sets: a summary with counts for listings, a full view with its
 * variables, and a write shape without id or timestamps. A link attaches a set to a project at a
 * sort position.
 */
using prireNo.Models.Variables;

namespace prireNo.Models.Variables;

public class LibraryVariableSetSummaryDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public DateTimeOffset UpdatedOn { get; set; }
    public int VariableCount { get; set; }
    /// <summary>
    /// Only counts are carried here, not the variables or the linked projects themselves.
    /// </summary>
    public int LinkedProjectCount { get; set; }
}

public class LibraryVariableSetDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public DateTimeOffset UpdatedOn { get; set; }
    public List<VariableModel> Variables { get; set; } = new();
}

public class LibraryVariableSetWriteDto
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public List<VariableModel> Variables { get; set; } = new();
}

public class ProjectLibraryVariableSetLinkWriteDto
{
    public int LibraryVariableSetId { get; set; }
    public int SortOrder { get; set; }
}

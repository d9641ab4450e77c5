namespace prireNo.Models.Variables;

/// <summary>A project that links a library variable set.</summary>
public class LibraryVariableSetUsageDto
{
    public int ProjectId { get; set; }
    public string ProjectName { get; set; } = string.Empty;
    public int SortOrder { get; set; }
}

/// <summary>A library variable set linked to a project.</summary>
public class ProjectLibraryVariableSetLinkDto
{
    public int LibraryVariableSetId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int SortOrder { get; set; }
}

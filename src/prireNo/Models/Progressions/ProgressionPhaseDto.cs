namespace prireNo.Models.Progressions;

public class ProgressionPhaseDto
{
    public string? Name { get; set; }
    public int SortOrder { get; set; }
    public List<int>? EnvironmentIds { get; set; }
}

namespace prireNo.Models.Progressions;

public class ProgressionPhaseDto
{
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
    public List<int> EnvironmentIds { get; set; } = new();
}

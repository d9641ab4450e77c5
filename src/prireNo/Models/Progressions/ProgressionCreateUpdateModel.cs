namespace prireNo.Models.Progressions;

public class ProgressionCreateUpdateModel
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public List<ProgressionPhaseDto>? Phases { get; set; }
}

/*
 * Carries one progression's details and its phase list, which starts empty rather than null.
 */
namespace prireNo.Models.Progressions;

public class ProgressionDetailDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public List<ProgressionPhaseDto> Phases { get; set; } = new();
}

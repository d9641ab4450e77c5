/*
 * Summarises a progression for listings, giving a phase count instead of the phases themselves.
 */
namespace prireNo.Models.Progressions;

public class ProgressionListItemDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int PhaseCount { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
}

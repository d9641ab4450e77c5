using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// The membership of a user in a team.
/// </summary>
[Table("TeamMember")]
public class TeamMember
{
    public int Id { get; set; }
    public int TeamId { get; set; }
    public string UserId { get; set; } = string.Empty;
    public DateTimeOffset Added { get; set; }
    public Team Team { get; set; } = null!;
    public ApplicationUser User { get; set; } = null!;
}

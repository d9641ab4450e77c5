using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A role held by a team, globally or scoped to a project or an environment.
/// </summary>
[Table("TeamRoleAssignment")]
public class TeamRoleAssignment
{
    public int Id { get; set; }
    public int TeamId { get; set; }
    public string Role { get; set; } = string.Empty;
    public int? ProjectId { get; set; }
    public int? EnvironmentId { get; set; }
    public Team Team { get; set; } = null!;
    public Project? Project { get; set; }
    public Environment? Environment { get; set; }
}

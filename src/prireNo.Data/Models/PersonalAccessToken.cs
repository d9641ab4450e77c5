using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A personal access token of a user; only its hash is stored.
/// </summary>
[Table("PersonalAccessTokens")]
public class PersonalAccessToken
{
    public int Id { get; set; }
    public string UserId { get; set; } = string.Empty;
    public ApplicationUser? User { get; set; }
    public string Name { get; set; } = string.Empty;
    public string TokenHash { get; set; } = string.Empty;
    public string TokenPrefix { get; set; } = string.Empty;
    public DateTimeOffset? ExpiresAt { get; set; }
    public DateTimeOffset? LastUsedAt { get; set; }
    public string? LastUsedIpAddress { get; set; }
    public DateTimeOffset Created { get; set; }
    public DateTimeOffset? RevokedAt { get; set; }
}

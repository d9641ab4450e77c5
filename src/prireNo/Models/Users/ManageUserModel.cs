/*
 * User admin contracts: a user summary with its authentication source and lockout flag, a profile
 * update and a password reset.
 */
namespace prireNo.Models.Users;

public class UserDto
{
    public string Id { get; set; } = string.Empty;
    public string Username { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string? Email { get; set; }
    public prireNo.Data.Models.AuthenticationSource AuthenticationSource { get; set; }
    /// <summary>
    /// Uses DateTime without an offset, unlike the DateTimeOffset fields elsewhere, and LastLogin
    /// stays null if unset.
    /// </summary>
    public DateTime Created { get; set; }
    public DateTime? LastLogin { get; set; }
    public bool IsLockedOut { get; set; }
}

public class UpdateUserRequest
{
    public string? DisplayName { get; set; }
    public string? Email { get; set; }
}

public class ResetPasswordRequest
{
    public string NewPassword { get; set; } = string.Empty;
}

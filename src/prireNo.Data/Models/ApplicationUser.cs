using Microsoft.AspNetCore.Identity;

namespace prireNo.Data.Models;

/// <summary>
/// A user account of the server, local or from a directory or OpenID Connect provider.
/// </summary>
public class ApplicationUser : IdentityUser
{
    public string? DisplayName { get; set; }
    public AuthenticationSource AuthenticationSource { get; set; }
    public DateTime Created { get; set; }
    public DateTime? LastLogin { get; set; }
}

/*
 * Groups the sign-in settings: local login, which is on by default, plus directory and OIDC
 * sections that start as non-null objects.
 */
namespace prireNo.Models.Settings;

public class AuthenticationSettingsDto
{
    public bool LocalEnabled { get; set; } = true;
    public DirectorySettingsDto Directory { get; set; } = new();
    public OidcSettingsDto Oidc { get; set; } = new();
}

public class DirectorySettingsDto
{
    public bool Enabled { get; set; }
    public string? AuthDomain { get; set; }
    public string? AuthContainer { get; set; }
    public Dictionary<string, string> GroupTeamMappings { get; set; } = new();
}

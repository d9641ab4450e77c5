namespace prireNo.Models.Oidc;

/// <summary>
/// Settings for sign-in through an external OpenID Connect provider (section "OidcSettings").
/// </summary>
public class OidcSettings
{
    public const string SectionName = "OidcSettings";

    public bool Enabled { get; set; }
    public string? Authority { get; set; }
    public string? DisplayName { get; set; }
}

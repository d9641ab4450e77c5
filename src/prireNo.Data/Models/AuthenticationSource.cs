namespace prireNo.Data.Models;

/// <summary>
/// Identifies the origin of a user account.
/// </summary>
public enum AuthenticationSource
{
    /// <summary>Local email/password account.</summary>
    Local = 0,

    /// <summary>Windows NTLM/Kerberos directory account.</summary>
    Directory = 1,

    /// <summary>OpenID Connect / OAuth2 external identity provider.</summary>
    Oidc = 2
}

namespace prireNo.Models.Settings;

/// <summary>
/// The SMTP server the server sends e-mail through; stored in the "smtp" Configuration row with its secrets encrypted.
/// </summary>
public class SmtpSettings
{
    public string Host { get; set; } = string.Empty;
    public int Port { get; set; }
    public bool UseSsl { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public string? FromAddress { get; set; }
    public string? FromName { get; set; }
    public string? AuthMode { get; set; }
    public string? TenantId { get; set; }
    public string? OAuthClientId { get; set; }
    public string? OAuthClientSecret { get; set; }
}

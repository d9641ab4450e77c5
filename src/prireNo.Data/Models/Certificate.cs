using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A certificate in the certificate library; its bytes and password are held encrypted in Json.
/// </summary>
[Table("Certificate")]
public class Certificate
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Thumbprint { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public DateTimeOffset NotAfter { get; set; }
    public string? AvailableInEnvironments { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public DateTimeOffset? ArchivedOn { get; set; }
    public string Json { get; set; } = string.Empty;
}

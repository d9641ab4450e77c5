using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A deployment target: a machine running the pelvaRia agent.
/// </summary>
[Table("Target")]
public class Target
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Hostname { get; set; } = string.Empty;
    public int Port { get; set; }
    public string Thumbprint { get; set; } = string.Empty;
    public string Roles { get; set; } = string.Empty;
    public string Environments { get; set; } = string.Empty;
    public bool Disabled { get; set; }
    public string Json { get; set; } = string.Empty;
    public DateTimeOffset Created { get; set; }
    public string? CreatedBy { get; set; }
}

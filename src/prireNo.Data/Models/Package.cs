using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models;

/// <summary>
/// A package version stored in the server's repository.
/// </summary>
[Table("Package")]
public class Package
{
    public int Id { get; set; }
    public string PackageIdentification { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string? VersionSortKey { get; set; }
    public string FileName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? Sha256 { get; set; }
    public int SizeInBytes { get; set; }
    public DateTimeOffset Created { get; set; }
    public string? CreatedBy { get; set; }
}

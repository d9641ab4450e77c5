namespace prireNo.Models.Release;

/// <summary>
/// Metadata for a package that was referenced by a step in a release.
/// </summary>
public class SelectedPackage
{
    public string? ActionId { get; set; }
    public string? PackageVersion { get; set; }
    public string? PackageIdentifier { get; set; }
    /// <summary>
    /// Not nullable, so an unset publish date reads as DateTimeOffset.MinValue.
    /// </summary>
    public DateTimeOffset PackagePublishDate { get; set; }
    public string? PackageDescription { get; set; }
    // Tracks which step requested this package.
    public string? UsedByStepName { get; set; }
    /// <summary>
    /// Name and Id together point back to the requesting step; either may be null.
    /// </summary>
    public string? UsedByStepId { get; set; }
}

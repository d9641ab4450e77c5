namespace prireNo.Models.License;

/// <summary>
/// The licence document, signed by the vendor; the signature covers the document serialized with Signature null.
/// </summary>
public class License
{
    public string? CompanyName { get; set; }
    public string? LicenseType { get; set; }
    public DateTime NotAfter { get; set; }
    public DateTime? MaintenanceUntil { get; set; }
    public int? MaxProjects { get; set; }
    public int? MaxDeploymentTargets { get; set; }
    public bool? Perpetual { get; set; }
    public int? RenewalPriceUsd { get; set; }
    public string? Signature { get; set; }
}

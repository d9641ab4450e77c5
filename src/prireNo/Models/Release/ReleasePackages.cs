namespace prireNo.Models.Release;

public class ReleasePackages
{
    /// <summary>
    /// SelectedPackages starts null while SelectedCertificates starts empty, so readers must
    /// null-check packages but not certificates unless one is assigned null.
    /// </summary>
    public List<SelectedPackage>? SelectedPackages { get; set; }
    public List<SelectedCertificate>? SelectedCertificates { get; set; } = new();
}

// A certificate pinned into the release manifest. No key material or secret bytes
// are stored here — this is a reference record.
public class SelectedCertificate
{
    public int CertificateId { get; set; }
    public string? CertificateName { get; set; }
    public string? Thumbprint { get; set; }
    public string? Subject { get; set; }
    /// <summary>
    /// NotAfter is not nullable; an unset value is DateTimeOffset.MinValue.
    /// </summary>
    public DateTimeOffset NotAfter { get; set; }
    // Tracks which step requested this cert.
    public string? UsedByStepName { get; set; }
    public string? UsedByStepId { get; set; }
}

namespace prireNo.Models.License;

/// <summary>
/// A licence as uploaded through the API. It is stored verbatim and read back as <see cref="License"/>, whose
/// signature covers exactly its properties, so it carries the same ones.
/// </summary>
public class LicenseDto : License
{
}

namespace prireNo.Services.Licensing
{
    /// <summary>
    /// Service that validates the installed license.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>
        /// Loads and validates the installed license and returns a <see cref="ValidatedLicense"/>.
        /// </summary>
        Task<ValidatedLicense> GetValidatedLicenseAsync();
    }
}

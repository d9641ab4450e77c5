using Microsoft.AspNetCore.Mvc;
using prireNo.DataProtection;

namespace prireNo.Controllers;

/// <summary>
/// Server settings.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class SettingsController : ControllerBase
{
    /// <summary>
    /// Decrypts a settings field stored encrypted as "cipherText|IV".
    /// </summary>
    public static string DecryptField(EncryptionService encryptionService, string encryptedWithIv)
    {
        var parts = encryptedWithIv.Split('|');
        return encryptionService.Decrypt(parts[0], parts[1]);
    }
}

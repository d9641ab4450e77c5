/*
 * Serves GET api/Certificates/pelvaria by asking a newly created CertificateService to load a
 * certificate for a fixed name, then copying its subject name, signature algorithm name,
 * thumbprint and expiry into a Certificate model.
 */
using prireNo.Models.Certificates;
using prireNo.Services.Certificate;
using Microsoft.AspNetCore.Mvc;

namespace prireNo.Controllers;

[ApiController]
[Route("api/[controller]")]
public class CertificatesController : ControllerBase
{
    [HttpGet("pelvaria")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(400)]
    public ActionResult<Certificate> Get()
    {
        CertificateService certSvc = new();
        var result = certSvc.LoadCertificate("pelvaRia Server");
        
        if (result is not null)
        {
            return new Certificate
            {
                Name = result.SubjectName.Name!,
                SignatureAlgorithm = result.SignatureAlgorithm.FriendlyName!,
                Thumbprint = result.Thumbprint,
                ExpirationDate = result.NotAfter
            };
        }
        
        // A null result from LoadCertificate becomes a 404.
        return NotFound();
    }
}

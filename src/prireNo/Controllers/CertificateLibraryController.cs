/*
 * Serves an HTTP API over a library of certificates stored in the database. It covers listing,
 * search, detail, upload or self-signed creation, editing, archiving, download and deletion. Every
 * action first checks the caller through the permission service: the read actions need any project
 * access, while the actions that change, download or delete need administrator or manager rights.
 * On creation, bytes from a file, from text or from a newly generated ECDSA key are checked for
 * format, loaded as an X509Certificate2 and described in metadata. The bytes are then encrypted
 * with a key from configuration and stored, together with the metadata, as JSON in the entity's
 * Json column. Each change is saved before it is written to the audit log, using snapshots that
 * leave out the encrypted data.
 */
using prireNo.Data.Models;
using prireNo.DataProtection;
using System;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Text;
using prireNo.Models;
using prireNo.Models.CertificateLibrary;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using System.Linq;
using prireNo.Services.AuditLog;
using prireNo.Services.Authorization;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.IO;

namespace prireNo.Controllers;

[ApiController]
[Route("api/[controller]")]
public class CertificateLibraryController : ControllerBase
{
	/// <summary>
	/// Permission lookup used by both access helpers; it is assigned once in the constructor.
	/// </summary>
	private IPermissionService _permissionService;

	private readonly ILogger<CertificateLibraryController> _logger;

	private readonly pelvariaContext _context;

	private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;

	private readonly IAuditLogService _auditLog;

	/// <summary>
	/// Fixed page size for GetAll, set to 30 in the constructor, so page 3 skips 60 rows.
	/// </summary>
	private readonly int _pageSize;

	/// <summary>
	/// Default and bounds used by ResolveSelfSignedValidityYears when a self-signed certificate is
	/// created.
	/// </summary>
	internal const int DefaultSelfSignedValidityYears = 10;
	internal const int MinSelfSignedValidityYears = 1;
	internal const int MaxSelfSignedValidityYears = 100;

	public CertificateLibraryController(ILogger<CertificateLibraryController> logger, pelvariaContext context, Microsoft.Extensions.Configuration.IConfiguration configuration, IAuditLogService auditLog, IPermissionService permissionService)
	{
		_permissionService = permissionService;
		_logger = logger;
		_context = context;
		_configuration = configuration;
		_auditLog = auditLog;

		_pageSize = 30;
	}

	/// <summary>
	/// Returns true only when the caller has a NameIdentifier claim and the permission service
	/// reports a system administrator or manager. A missing claim yields false without calling the
	/// service. Create, update, archive, unarchive, download and delete are all gated by this
	/// check.
	/// </summary>
	private async Task<bool> RequireManagerAccess()
	{
		var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
		var hasAccess = userId != null;
		if (hasAccess)
		{
			hasAccess = await _permissionService.IsSystemAdministratorOrManagerAsync(userId);
		}
		return hasAccess;
	}

	/// <summary>
	/// Wider read check: any one of system administrator, system manager, the global ProjectViewer
	/// role or at least one project role is enough. A missing claim yields false.
	/// </summary>
	private async Task<bool> RequireAnyProjectAccess()
	{
		var userId = User.FindFirstValue(ClaimTypes.NameIdentifier);
		if (userId == null)
			return false;
		var permissions = await _permissionService.GetPermissionsAsync(userId);
		return permissions.IsSystemAdministrator || permissions.IsSystemManager ||
			   permissions.GlobalRoles.Contains("ProjectViewer") || permissions.ProjectRoles.Count > 0;
	}

	/// <summary>
	/// Lists non-archived certificates ordered by name. When environmentId is given, it keeps only
	/// those whose pipe-separated environment list is empty or names that environment.
	/// </summary>
	[HttpGet("Available")]
	[ProducesResponseType(200)]
	public async Task<ActionResult<List<CertificateListItemDto>>> GetAvailable(int? environmentId = null)
	{
		if (!await RequireAnyProjectAccess())
			return Forbid();

		IQueryable<Certificate> baseQuery = _context.Certificates.AsNoTracking()
			.Where(x => x.ArchivedOn == null);

		var certificates = await baseQuery
			.OrderBy(x => x.Name)
			.Select(c => new CertificateListItemDto
			{
				Id = c.Id,
				Name = c.Name,
				Thumbprint = c.Thumbprint,
				NotAfter = c.NotAfter,
				Subject = c.Subject,
				AvailableInEnvironments = c.AvailableInEnvironments,
				ArchivedOn = c.ArchivedOn,
				CreatedOn = c.CreatedOn
			})
			.ToListAsync();

		// The environment filter runs in memory after the query because the pipe-delimited field
		// is split in C#. For example, "Dev|Prod" matches an environment named "prod", since the
		// comparison ignores case.
		if (environmentId.HasValue)
		{
			var envName = await _context.Environments
				.AsNoTracking()
				.Where(e => e.Id == environmentId.Value)
				.Select(e => e.Name)
				.FirstOrDefaultAsync();

			// An environment id that matches no row leaves only certificates with no environment
			// restriction.
			if (envName is null)
			{
				certificates = certificates
					.Where(c => string.IsNullOrEmpty(c.AvailableInEnvironments))
					.ToList();
			}
			else
			{
				certificates = certificates
					.Where(c => string.IsNullOrEmpty(c.AvailableInEnvironments)
					    || c.AvailableInEnvironments.Split('|').Any(name => string.Equals(name, envName, StringComparison.OrdinalIgnoreCase)))
					.ToList();
			}
		}

		return certificates;
	}

	/// <summary>
	/// Returns at most 200 non-archived certificates whose NotAfter falls on or before now plus
	/// withinDays, with the earliest expiry first. With the default of 90, a certificate ending in
	/// 30 days is included and one ending in 120 days is not.
	/// </summary>
	[HttpGet("Expiring")]
	[ProducesResponseType(200)]
	public async Task<ActionResult<List<CertificateListItemDto>>> GetExpiring(int withinDays = 90, bool includeExpired = true)
	{
		if (!await RequireAnyProjectAccess())
			return Forbid();

		var now = DateTime.UtcNow;
		var horizon = now.AddDays(withinDays);

		IQueryable<Certificate> query = _context.Certificates.AsNoTracking()
			.Where(x => x.ArchivedOn == null && x.NotAfter <= horizon);

		// When includeExpired is false, certificates already past NotAfter are dropped, so only
		// those expiring between now and the horizon remain.
		if (!includeExpired)
		{
			query = query.Where(x => x.NotAfter >= now);
		}

		return await query
			.OrderBy(x => x.NotAfter)
			.Take(200)
			.Select(c => new CertificateListItemDto
			{
				Id = c.Id,
				Name = c.Name,
				Thumbprint = c.Thumbprint,
				NotAfter = c.NotAfter,
				Subject = c.Subject,
				AvailableInEnvironments = c.AvailableInEnvironments,
				ArchivedOn = c.ArchivedOn,
				CreatedOn = c.CreatedOn
			})
			.ToListAsync();
	}

	/// <summary>
	/// Offset paging starts at page 1. The total is counted after the search and archive filters
	/// but before Skip and Take, so the response can report the full number of matches.
	/// </summary>
	[HttpGet()]
	[ProducesResponseType(200)]
	[ProducesResponseType(400)]
	public async Task<ActionResult<PagedResponseOffset<CertificateListItemDto>>> GetAll(int pageNumber, string searchTerm = "", bool includeArchived = false)
	{
		if (!await RequireAnyProjectAccess())
			return Forbid();

		if (pageNumber <= 0)
		{
			return BadRequest(new ProblemDetails
			{
				Status = 400,
				Title = "Unable to process certificate fetching request.",
				Detail = "Page number must be greater than 0."
			});
		}

		IQueryable<Certificate> query = _context.Certificates.AsNoTracking().AsQueryable();

		if (!string.IsNullOrWhiteSpace(searchTerm))
		{
			// The search term is matched as a substring of the name, the subject or the
			// thumbprint.
			query = query.Where(x =>
				x.Name.Contains(searchTerm) ||
				x.Subject.Contains(searchTerm) ||
				x.Thumbprint.Contains(searchTerm));
		}

		if (!includeArchived)
		{
			query = query.Where(x => x.ArchivedOn == null);
		}

		var totalRecords = await query.CountAsync();

		// Newest first; page 2 skips 30 rows and takes the next 30.
		var certificates = await query
			.OrderByDescending(x => x.CreatedOn)
			.Skip((pageNumber - 1) * _pageSize)
			.Take(_pageSize)
			.Select(c => new CertificateListItemDto
			{
				Id = c.Id,
				Name = c.Name,
				Thumbprint = c.Thumbprint,
				NotAfter = c.NotAfter,
				Subject = c.Subject,
				AvailableInEnvironments = c.AvailableInEnvironments,
				ArchivedOn = c.ArchivedOn,
				CreatedOn = c.CreatedOn
			})
			.ToListAsync();

		return new PagedResponseOffset<CertificateListItemDto>(
			certificates, pageNumber, _pageSize, totalRecords);
	}

	/// <summary>
	/// Detail view. Description and Metadata come from the JSON payload, but the encrypted
	/// certificate and password are never returned. If the payload deserializes to null, both
	/// fields stay null.
	/// </summary>
	[HttpGet("{id}")]
	[ProducesResponseType(200)]
	[ProducesResponseType(404)]
	[ActionName(nameof(GetAsync))]
	public async Task<ActionResult<CertificateDetailDto>> GetAsync(int id)
	{
		if (!await RequireAnyProjectAccess())
			return Forbid();

		var cert = await _context.Certificates.AsNoTracking()
			.FirstOrDefaultAsync(x => x.Id == id);

		if (cert == null)
			return NotFound();

		var payload = JsonSerializer.Deserialize<CertificatePayload>(cert.Json);

		return new CertificateDetailDto
		{
			Id = cert.Id,
			Name = cert.Name,
			Thumbprint = cert.Thumbprint,
			NotAfter = cert.NotAfter,
			Subject = cert.Subject,
			AvailableInEnvironments = cert.AvailableInEnvironments,
			ArchivedOn = cert.ArchivedOn,
			CreatedOn = cert.CreatedOn,
			Description = payload?.Description,
			Metadata = payload?.Metadata
		};
	}

	/// <summary>
	/// Creates a certificate from exactly one source: an uploaded file, text in base64 or PEM, or a
	/// self-signed certificate generated here.
	/// </summary>
	[HttpPost]
	[ProducesResponseType(201)]
	[ProducesResponseType(400)]
	[RequestSizeLimit(10 * 1024 * 1024)] // 10 MB max
	public async Task<ActionResult> Post([FromForm] CertificateUploadModel model)
	{
		if (!await RequireManagerAccess())
			return Forbid();

		// --- Validate which provisioning method was used ---
		var hasFile = model.CertificateFile != null;
		var hasText = !string.IsNullOrWhiteSpace(model.CertificateText);
		var hasSelfSigned = model.CreateSelfSigned;

		// Counts the sources supplied: zero or more than one is rejected with 400 before any bytes
		// are read.
		var methodsUsed = (hasFile ? 1 : 0) + (hasText ? 1 : 0) + (hasSelfSigned ? 1 : 0);
		if (methodsUsed == 0)
		{
			return BadRequest(new ProblemDetails
			{
				Status = 400,
				Title = "Unable to create certificate.",
				Detail = "Provide a certificate file, certificate text (base64 / PEM), or set CreateSelfSigned to true."
			});
		}

		if (methodsUsed > 1)
		{
			return BadRequest(new ProblemDetails
			{
				Status = 400,
				Title = "Unable to create certificate.",
				Detail = "Provide only one of: certificate file, certificate text, or CreateSelfSigned."
			});
		}

		byte[] certBytes;
		string format;
		X509Certificate2 parsedCert;

		if (hasSelfSigned)
		{
			// --- Create self-signed certificate ---
			if (string.IsNullOrWhiteSpace(model.CommonName))
			{
				return BadRequest(new ProblemDetails
				{
					Status = 400,
					Title = "Unable to create certificate.",
					Detail = "CommonName is required when creating a self-signed certificate."
				});
			}

			// An unknown curve name falls back to P-384, and a missing validity falls back to 10
			// years, with other values clamped to 1..100.
			var ecCurve = ResolveEllipticCurve(model.EllipticCurve);
			var validityYears = ResolveSelfSignedValidityYears(model.ValidityYears);

			// Any failure during generation becomes a 400 rather than an unhandled error.
			try
			{
				(certBytes, parsedCert) = GenerateSelfSignedCertificate(model.CommonName, ecCurve, validityYears);
			}
			catch (Exception)
			{
				return BadRequest(new ProblemDetails
				{
					Status = 400,
					Title = "Unable to create certificate.",
					Detail = "Self-signed certificate generation failed."
				});
			}

			// Self-signed certificates are always stored as PFX, because
			// GenerateSelfSignedCertificate returns PFX bytes.
			format = "Pfx";
		}
		else
		{
			// --- Read raw certificate bytes from file or text ---
			if (hasFile)
			{
				using var ms = new MemoryStream();
				await model.CertificateFile!.CopyToAsync(ms);
				certBytes = ms.ToArray();
			}
			else
			{
				certBytes = ParseCertificateText(model.CertificateText!);
			}

			// The format is detected before loading. The same string is stored in the metadata and
			// later chooses the content type and extension on download.
			format = DetectFormat(certBytes, model.Password);

			try
			{
				parsedCert = LoadCertificate(certBytes, format, model.Password);
			}
			catch (Exception)
			{
				return BadRequest(new ProblemDetails
				{
					Status = 400,
					Title = "Unable to upload certificate.",
					Detail = "The certificate could not be loaded. Ensure the data is a valid certificate in a supported format (PFX, PEM, or DER) and the password (if any) is correct."
				});
			}
		}

		// --- Build metadata ---
		var metadata = new CertificateMetadata
		{
			DataFormat = format,
			HasPrivateKey = parsedCert.HasPrivateKey,
			Validity = new CertificateValidity
			{
				NotBefore = new DateTimeOffset(parsedCert.NotBefore.ToUniversalTime(), TimeSpan.Zero),
				NotAfter = new DateTimeOffset(parsedCert.NotAfter.ToUniversalTime(), TimeSpan.Zero)
			},
			RootCertificate = ExtractCertificateInfo(parsedCert),
			CertificateChain = BuildCertificateChain(parsedCert)
		};

		// --- Encrypt sensitive fields before storing ---
		var encryptionService = CreateEncryptionService();
		// The certificate bytes are base64-encoded and then encrypted with a fresh IV. A password
		// is encrypted separately with its own IV, and an empty password is stored as null.
		var encryptedCert = EncryptField(encryptionService, Convert.ToBase64String(certBytes));
		string? encryptedPassword = null;
		if (!string.IsNullOrEmpty(model.Password))
		{
			encryptedPassword = EncryptField(encryptionService, model.Password!);
		}
		// The payload is serialized into the entity's Json column. The entity's name falls back
		// from the supplied name to the certificate's friendly name, and then to the simple name
		// from its subject.
		var certPayload = new CertificatePayload
		{
			Description = model.Description,
			EncryptedCertificate = encryptedCert,
			EncryptedPassword = encryptedPassword,
			Metadata = metadata
		};

		// --- Build entity ---
		var certificate = new Certificate
		{
			Name = !string.IsNullOrWhiteSpace(model.Name)
				? model.Name
				: string.IsNullOrWhiteSpace(parsedCert.FriendlyName)
					? parsedCert.GetNameInfo(X509NameType.SimpleName, false)
					: parsedCert.FriendlyName,
			Thumbprint = parsedCert.Thumbprint,
			NotAfter = new DateTimeOffset(parsedCert.NotAfter.ToUniversalTime(), TimeSpan.Zero),
			Subject = parsedCert.Subject,
			AvailableInEnvironments = model.AvailableInEnvironments,
			CreatedOn = DateTimeOffset.UtcNow,
			Json = JsonSerializer.Serialize(certPayload)
		};
		// parsedCert is disposed only after every value needed from it has been copied into the
		// metadata and the entity.
		parsedCert.Dispose();

		_context.Certificates.Add(certificate);
		// Saving first gives certificate.Id its generated value, which the log, the audit entry
		// and the Created location all use.
		await _context.SaveChangesAsync();
		_logger.LogInformation("Certificate '{Name}' (thumbprint: {Thumbprint}) uploaded.", certificate.Name, certificate.Thumbprint);

		await _auditLog.LogAsync("Created", "Certificate", certificate.Id.ToString(), certificate.Name,
			new { New = CertificateAuditSnapshot(certificate, certPayload) });

		// The 201 response points at GetAsync for the new id and carries the list-item view.
		return CreatedAtAction(nameof(GetAsync), new { id = certificate.Id }, new CertificateListItemDto
		{
			Id = certificate.Id,
			Name = certificate.Name,
			Thumbprint = certificate.Thumbprint,
			NotAfter = certificate.NotAfter,
			Subject = certificate.Subject,
			AvailableInEnvironments = certificate.AvailableInEnvironments,
			ArchivedOn = certificate.ArchivedOn,
			CreatedOn = certificate.CreatedOn
		});
	}

	/// <summary>
	/// Only the name, the environment list and the description can change, and the name is
	/// required. The certificate data and metadata in Json are kept as stored.
	/// </summary>
	[HttpPut("{id}")]
	[ProducesResponseType(200)]
	[ProducesResponseType(404)]
	[ProducesResponseType(400)]
	public async Task<ActionResult> Put(int id, [FromBody] CertificateUpdateModel model)
	{
		if (!await RequireManagerAccess())
			return Forbid();

		if (string.IsNullOrWhiteSpace(model.Name))
		{
			return BadRequest(new ProblemDetails
			{
				Status = 400,
				Title = "Unable to update certificate.",
				Detail = "Name is required."
			});
		}

		var cert = await _context.Certificates.FindAsync(id);
		if (cert == null)
			return NotFound();

		var payload = JsonSerializer.Deserialize<CertificatePayload>(cert.Json);

		// The snapshot is taken before any change, so the audit entry shows the old and new values
		// side by side.
		var oldSnapshot = CertificateAuditSnapshot(cert, payload);

		cert.Name = model.Name;
		cert.AvailableInEnvironments = model.AvailableInEnvironments;
		// cert.Json is managed by system defined logics, user cannot change it via update endpoint.
		if (payload != null)
		{
			// If Json does not deserialize to a payload, the description update is skipped, but
			// the name and environments are still saved.
			payload.Description = model.Description;
			cert.Json = JsonSerializer.Serialize(payload);
		}

		await _context.SaveChangesAsync();

		var newSnapshot = CertificateAuditSnapshot(cert, payload);
		await _auditLog.LogAsync("Updated", "Certificate", cert.Id.ToString(), cert.Name, new { Old = oldSnapshot, New = newSnapshot });
		return Ok();
	}

	/// <summary>
	/// Archiving is a soft removal that stamps ArchivedOn with the current UTC time. Archiving a
	/// certificate again replaces its timestamp, and the list endpoints then hide the certificate
	/// unless archived certificates are requested.
	/// </summary>
	[HttpPut("{id}/archive")]
	[ProducesResponseType(200)]
	[ProducesResponseType(404)]
	public async Task<ActionResult> Archive(int id)
	{
		if (!await RequireManagerAccess())
			return Forbid();

		var cert = await _context.Certificates.FindAsync(id);
		if (cert == null)
			return NotFound();

		// The audit entry that follows records the old ArchivedOn as null.
		cert.ArchivedOn = DateTimeOffset.UtcNow;
		await _context.SaveChangesAsync();

		await _auditLog.LogAsync("Archived", "Certificate", cert.Id.ToString(), cert.Name,
			new { Old = new { cert.Name, ArchivedOn = (DateTimeOffset?)null }, New = new { cert.Name, cert.ArchivedOn } });
		return Ok();
	}

	[HttpPut("{id}/unarchive")]
	[ProducesResponseType(200)]
	[ProducesResponseType(404)]
	public async Task<ActionResult> Unarchive(int id)
	{
		if (!await RequireManagerAccess())
			return Forbid();

		var cert = await _context.Certificates.FindAsync(id);
		if (cert == null)
			return NotFound();

		// The previous timestamp is captured before it is cleared, so the audit entry can show it.
		var previousArchivedOn = cert.ArchivedOn;
		cert.ArchivedOn = null;
		await _context.SaveChangesAsync();

		await _auditLog.LogAsync("Unarchived", "Certificate", cert.Id.ToString(), cert.Name,
			new { Old = new { cert.Name, ArchivedOn = previousArchivedOn }, New = new { cert.Name, ArchivedOn = (DateTimeOffset?)null } });
		return Ok();
	}

	/// <summary>
	/// Manager-only, because it returns the decrypted certificate bytes. The stored DataFormat sets
	/// the MIME type and file extension: any value other than Pem or Der, including Pfx, yields
	/// .pfx. For example, a Pem certificate named "api" downloads as "api.pem".
	/// </summary>
	[HttpGet("{id}/download")]
	[ProducesResponseType(typeof(FileResult), 200)]
	[ProducesResponseType(404)]
	public async Task<IActionResult> Download(int id)
	{
		if (!await RequireManagerAccess())
			return Forbid();

		var cert = await _context.Certificates.AsNoTracking()
			.FirstOrDefaultAsync(x => x.Id == id);

		if (cert == null)
			return NotFound();

		var payload = JsonSerializer.Deserialize<CertificatePayload>(cert.Json);

		var encryptionService = CreateEncryptionService();
		var decryptedCert = DecryptField(encryptionService, payload!.EncryptedCertificate);
		var certBytes = Convert.FromBase64String(decryptedCert);

		var (contentType, ext) = payload.Metadata!.DataFormat switch
		{
			"Pem" => ("application/x-pem-file", ".pem"),
			"Der" => ("application/x-x509-ca-cert", ".cer"),
			_ => ("application/x-pkcs12", ".pfx")
		};

		var fileName = cert.Name + ext;
		return File(certBytes, contentType, fileName);
	}

	/// <summary>
	/// Hard delete that removes the row. The audit snapshot is built from the payload before
	/// removal, because the entity is gone afterwards.
	/// </summary>
	[HttpDelete("{id}")]
	[ProducesResponseType(200)]
	[ProducesResponseType(404)]
	public async Task<ActionResult> Delete(int id)
	{
		if (!await RequireManagerAccess())
			return Forbid();

		var cert = await _context.Certificates.FindAsync(id);
		if (cert == null)
			return NotFound();

		var payload = JsonSerializer.Deserialize<CertificatePayload>(cert.Json);
		var oldSnapshot = CertificateAuditSnapshot(cert, payload);

		_context.Certificates.Remove(cert);
		await _context.SaveChangesAsync();

		_logger.LogInformation("Certificate '{Name}' (thumbprint: {Thumbprint}) deleted.", cert.Name, cert.Thumbprint);

		await _auditLog.LogAsync("Deleted", "Certificate", cert.Id.ToString(), cert.Name, new { Old = oldSnapshot });
		return Ok();
	}

	/// <summary>
	/// Parses a certificate from a string — either a PEM string or base64-encoded bytes.
	/// </summary>
	internal static byte[] ParseCertificateText(string text)
	{
		// The text is trimmed first, so surrounding whitespace or newlines do not hide the PEM
		// marker or break base64 decoding.
		text = text.Trim();
		if (text.Contains("-----BEGIN ", StringComparison.Ordinal))
		{
			// PEM input — return its UTF-8 bytes so LoadFromPem can re-parse it
			return Encoding.UTF8.GetBytes(text);
		}

		// Assume base64; text that is neither decodes to no bytes, which no format loads
		var bytes = new byte[text.Length];
		// A buffer as long as the text is always large enough, because every 4 base64 characters
		// decode to at most 3 bytes; the slice keeps only the bytes actually written.
		return Convert.TryFromBase64String(text, bytes, out var length) ? bytes[..length] : [];
	}

	/// <summary>
	/// Detects certificate format: "Pem", "Pfx", or "Der".
	/// </summary>
	internal static string DetectFormat(byte[] data, string? password)
	{
		// PEM: starts with "-----BEGIN "
		if (data.Length > 11 && data[0] == (byte)'-' &&
			Encoding.UTF8.GetString(data, 0, Math.Min(data.Length, 11)) == "-----BEGIN ")
		{
			// The data must be longer than 11 bytes and its first 11 bytes must read as the PEM
			// marker. Text data that starts with whitespace is not seen as PEM here.
			return "Pem";
		}

		// If password is supplied, assume PFX
		if (!string.IsNullOrEmpty(password))
			return "Pfx";

		// Try parsing as PFX without password first — if it fails, fall back to DER
		try
		{
			// The trial load is only a probe, and its result is disposed at once. When a password
			// is supplied, this probe is skipped and PFX is assumed.
			using var _ = X509CertificateLoader.LoadPkcs12(data, null, X509KeyStorageFlags.DefaultKeySet);
			return "Pfx";
		}
		catch
		{
			// Not parseable as PFX — treat as DER or CER
		}

		// Der also covers anything unreadable. LoadCertificate then throws, and Post turns that
		// into a 400.
		return "Der";
	}

	/// <summary>
	/// Loads an X509Certificate2 from bytes based on the detected format.
	/// </summary>
	internal static X509Certificate2 LoadCertificate(byte[] data, string format, string? password)
	{
		// Any format string other than Pem or Pfx goes to the DER loader. PFX is loaded with the
		// Exportable flag so its private key can be exported.
		return format switch
		{
			"Pem" => LoadFromPem(data, password),
			"Pfx" => X509CertificateLoader.LoadPkcs12(data, password, X509KeyStorageFlags.Exportable),
			_ => X509CertificateLoader.LoadCertificate(data)
		};
	}

	/// <summary>
	/// Picks one of three PEM loaders from markers in the text. The "PRIVATE KEY-----" check also
	/// matches encrypted keys, so the encrypted check is nested inside it. The whole text is passed
	/// as both the certificate PEM and the key PEM, so the certificate and its key must come in the
	/// same input.
	/// </summary>
	internal static X509Certificate2 LoadFromPem(byte[] data, string? password)
	{
		var text = Encoding.UTF8.GetString(data);
		var hasPrivateKey = text.Contains("PRIVATE KEY-----", StringComparison.Ordinal);
		return hasPrivateKey
			? text.Contains("ENCRYPTED PRIVATE KEY-----", StringComparison.Ordinal)
				? X509Certificate2.CreateFromEncryptedPem(text.AsSpan(), text.AsSpan(), password.AsSpan())
				: X509Certificate2.CreateFromPem(text.AsSpan(), text.AsSpan())
			: X509Certificate2.CreateFromPem(text.AsSpan());
	}

	/// <summary>
	/// Resolves the requested self-signed validity, defaulting to
	/// <see cref="DefaultSelfSignedValidityYears"/> when unspecified and clamping
	/// provided values into the supported bounds.
	/// </summary>
	internal static int ResolveSelfSignedValidityYears(int? requested) =>
		requested is null
			? DefaultSelfSignedValidityYears
			: Math.Clamp(requested.Value, MinSelfSignedValidityYears, MaxSelfSignedValidityYears);

	/// <summary>
	/// Builds an end-entity certificate, not a CA, with only a common name in its subject. It uses
	/// an ECDSA key on the given curve, a SHA-256 signature, the digital-signature key usage and a
	/// subject key identifier. It is valid from now for validityYears years. The caller owns the
	/// returned certificate and must dispose it.
	/// </summary>
	internal static (byte[] bytes, X509Certificate2 cert) GenerateSelfSignedCertificate(string commonName, ECCurve curve, int validityYears)
	{
		using var ecdsa = ECDsa.Create(curve);
		var subjectBuilder = new X500DistinguishedNameBuilder();
		subjectBuilder.AddCommonName(commonName);
		var subject = subjectBuilder.Build();
		var request = new CertificateRequest(subject, ecdsa, HashAlgorithmName.SHA256);
		request.CertificateExtensions.Add(
			new X509BasicConstraintsExtension(false, false, 0, false));
		request.CertificateExtensions.Add(
			new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, false));
		request.CertificateExtensions.Add(
			new X509SubjectKeyIdentifierExtension(request.PublicKey, false));

		var now = DateTimeOffset.UtcNow;
		using var cert = request.CreateSelfSigned(now, now.AddYears(validityYears));
		// Exported as a PFX without a password; these bytes are what Post encrypts, stores and
		// later serves on download.
		var pfxBytes = cert.Export(X509ContentType.Pfx);
		// Reload as exportable so the key material remains available downstream,
		// regardless of which key storage flags were used during generation.
		var keyedCert = X509CertificateLoader.LoadPkcs12(pfxBytes, null, X509KeyStorageFlags.Exportable);
		return (pfxBytes, keyedCert);
	}

	/// <summary>
	/// Only "P-256" or "NIST-256", after trimming and ignoring case, select P-256. For example, "
	/// p-256 " gives P-256, while null, "P-521" or any other value gives P-384.
	/// </summary>
	internal static ECCurve ResolveEllipticCurve(string? curveName)
	{
		var normalized = curveName?.Trim().ToUpperInvariant();
		return normalized == "P-256" || normalized == "NIST-256"
			? ECCurve.NamedCurves.nistP256
			: ECCurve.NamedCurves.nistP384;
	}

	// --- Encryption helpers ---

	/// <summary>
	/// Creates an <see cref="EncryptionService"/> by reading the DPAPI-encrypted master key from configuration.
	/// </summary>
	private EncryptionService CreateEncryptionService()
	{
		// Reads the masterKey setting, unprotects it through the DPAPI utility and decodes the
		// base64 result into key bytes. A new service is built on each create and download.
		var encryptedMasterKey = _configuration.GetValue<string>("masterKey", "");
		var base64Key = DataProtectionUtility.DecryptMasterKeyViaDPAPI(encryptedMasterKey);
		return new EncryptionService(Convert.FromBase64String(base64Key));
	}

	/// <summary>
	/// Encrypts a plaintext field and appends the IV separated by '|'.
	/// </summary>
	private static string EncryptField(EncryptionService encryptionService, string plaintext)
	{
		var iv = encryptionService.GenerateIV();
		var cipherText = encryptionService.Encrypt(plaintext, iv);
		// The pipe is what DecryptField splits on: the first part is read as the ciphertext and
		// the second as the IV.
		return $"{cipherText}|{iv}";
	}

	/// <summary>
	/// Decrypts a field that was encrypted with <see cref="EncryptField"/> (cipherText|IV format).
	/// </summary>
	private static string DecryptField(EncryptionService encryptionService, string encryptedWithIv)
	{
		var parts = encryptedWithIv.Split('|');
		return encryptionService.Decrypt(parts[0], parts[1]);
	}

	/// <summary>
	/// Extracts certificate info from an X509Certificate2.
	/// </summary>
	internal static CertificateInfo ExtractCertificateInfo(X509Certificate2 cert)
	{
		// Times are converted to UTC. The signature algorithm falls back from its friendly name to
		// its OID, then to an empty string.
		return new CertificateInfo
		{
			Version = cert.Version,
			SerialNumber = cert.SerialNumber,
			SignatureAlgorithm = cert.SignatureAlgorithm.FriendlyName ?? cert.SignatureAlgorithm.Value ?? string.Empty,
			NotBefore = new DateTimeOffset(cert.NotBefore.ToUniversalTime(), TimeSpan.Zero),
			NotAfter = new DateTimeOffset(cert.NotAfter.ToUniversalTime(), TimeSpan.Zero),
			SubjectName = cert.Subject,
			IssuerName = cert.Issuer,
			Thumbprint = cert.Thumbprint,
			SubjectAlternativeNames = ExtractSubjectAlternativeNames(cert)
		};
	}

	/// <summary>
	/// Extracts Subject Alternative Names from the SAN extension of a certificate.
	/// </summary>
	internal static List<string> ExtractSubjectAlternativeNames(X509Certificate2 cert)
	{
		var result = new List<string>();
		var sanExtension = cert.Extensions["2.5.29.17"]; // subjectAltName OID
		if (sanExtension == null)
			return result;

		try
		{
			// The raw extension is rebuilt as a typed SAN extension. Only DNS names and IP
			// addresses are collected; other kinds of alternative name are left out.
			var san = new X509SubjectAlternativeNameExtension(sanExtension.RawData, sanExtension.Critical);
			foreach (var dnsName in san.EnumerateDnsNames())
			{
				result.Add(dnsName);
			}
			foreach (var ip in san.EnumerateIPAddresses())
			{
				result.Add(ip.ToString());
			}
		}
		catch
		{
			// If SAN parsing fails, return empty list
		}

		return result;
	}

	/// <summary>
	/// Builds a public snapshot of certificate fields for audit logging, excluding encrypted certificate data.
	/// </summary>
	private static object CertificateAuditSnapshot(Certificate cert, CertificatePayload? payload)
	{
		// Anonymous object for the audit log. The fields that come from the payload are null when
		// the payload or its metadata is missing.
		return new
		{
			Name = cert.Name,
			Thumbprint = cert.Thumbprint,
			Subject = cert.Subject,
			NotAfter = cert.NotAfter,
			AvailableInEnvironments = cert.AvailableInEnvironments,
			ArchivedOn = cert.ArchivedOn,
			Description = payload?.Description,
			HasPrivateKey = payload?.Metadata?.HasPrivateKey,
			DataFormat = payload?.Metadata?.DataFormat
		};
	}

	/// <summary>
	/// Builds a chain of <see cref="CertificateInfo"/> starting from the intermediate
	/// certificate up to (but not including) the leaf/end-entity certificate itself.
	///
	/// X509Chain.ChainElements order:
	///   [0] = leaf/end-entity
	///   [1] = direct issuer (intermediate)
	///   [n] = root
	///
	/// So the chain starts at index 1 (first intermediate) and excludes index 0 (the leaf).
	/// </summary>
	internal static List<CertificateInfo> BuildCertificateChain(X509Certificate2 cert)
	{
		var result = new List<CertificateInfo>();

		using var chain = new X509Chain();
		// Revocation is not checked and every verification flag is ignored, so elements are listed
		// even for untrusted or expired certificates. The result of Build is not used.
		chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
		chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllFlags;

		try
		{
			chain.Build(cert);

			// Skip index 0 (leaf) — start at index 1 (first intermediate)
			for (int i = 1; i < chain.ChainElements.Count; i++)
			{
				result.Add(ExtractCertificateInfo(chain.ChainElements[i].Certificate));
			}
		}
		catch
		{
		}

		return result;
	}
}

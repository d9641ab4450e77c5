// Stand-in for the remote pelvaRia agent (the real one runs on Windows deployment targets). It is used on this Linux
// machine so that the server's deployment and health-check code has a gRPC agent to talk to. IIS is not rebuilt.
// This file: the thumbprint check, the nine health answers, package upload and extraction, variable substitution,
// configuration transforms (XDT), certificate installation and the plain IIS record.
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Xml;
using Grpc.Core;
using Microsoft.Web.XmlTransform;
using prireNo;
using prireNo.Services.Deployment;

namespace pelvaRia.Agent;

public sealed partial class AgentImpl : prireNo.Agent.AgentBase
{
    private static readonly Regex TokenPattern = new(@"#\{([^}]+)\}", RegexOptions.Compiled);
    private static readonly JsonSerializerOptions SnapshotJson = new()
    {
        PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
    };

    private readonly AgentOptions options;
    private readonly ServerPowerShellRunner powerShell;
    private readonly ServerHttpRequestService http;

    public AgentImpl(AgentOptions options, ServerPowerShellRunner powerShell, ServerHttpRequestService http)
    {
        this.options = options;
        this.powerShell = powerShell;
        this.http = http;
    }

    private void Authorize(string thumbprint)
    {
        if (!string.Equals(thumbprint?.Trim(), options.TrustedServerThumbprint, StringComparison.OrdinalIgnoreCase))
        {
            throw new RpcException(new Status(StatusCode.PermissionDenied,
                "thumbprint does not match the trusted pelvaRia Server certificate"));
        }
    }

    // ---- Health ----

    private Task<T> Answer<T>(string thumbprint, Func<T> answer)
    {
        Authorize(thumbprint);
        return Task.FromResult(answer());
    }

    public override Task<UpTimeResponse> WhatIsYourUpTime(UpTimeRequest request, ServerCallContext context) =>
        Answer(request.Thumbprint, () => new UpTimeResponse { UpSince = (System.Environment.TickCount64 / 1000).ToString() });

    public override Task<ThumbPrintResponse> WhatIsYourThumbprint(ThumbPrintRequest request, ServerCallContext context) =>
        Answer(request.Thumbprint, () => new ThumbPrintResponse { Thumbprint = options.Certificate.Thumbprint });

    public override Task<AvailableDiskSpaceResponse> HowMuchAvailableDiskSpaceDoYouHave(AvailableDiskSpaceRequest request, ServerCallContext context) =>
        Answer(request.Thumbprint, () => new AvailableDiskSpaceResponse { AvailableBytes = new DriveInfo(options.WorkRoot).AvailableFreeSpace });

    public override Task<OSVersionResponse> OSVersion(OSVersionRequest request, ServerCallContext context) =>
        Answer(request.Thumbprint, () => new OSVersionResponse { Version = RuntimeInformation.OSDescription });

    public override Task<IdentityResponse> Identity(IdentityRequest request, ServerCallContext context) =>
        Answer(request.Thumbprint, () => new IdentityResponse { Identity = System.Environment.UserName });

    public override Task<IsLocalAdministratorResponse> IsLocalAdmin(IsLocalAdministratorRequest request, ServerCallContext context) =>
        Answer(request.Thumbprint, () => new IsLocalAdministratorResponse { Result = System.Environment.IsPrivilegedProcess });

    public override Task<HostnameResponse> Hostname(HostnameRequest request, ServerCallContext context) =>
        Answer(request.Thumbprint, () => new HostnameResponse { Hostname = System.Environment.MachineName });

    public override Task<FrameworkResponse> Framework(FrameworkRequest request, ServerCallContext context) =>
        Answer(request.Thumbprint, () => new FrameworkResponse { Version = RuntimeInformation.FrameworkDescription });

    public override Task<AgentVersionResponse> AgentVersion(AgentVersionRequest request, ServerCallContext context) =>
        Answer(request.Thumbprint, () => new AgentVersionResponse
        {
            Version = typeof(AgentImpl).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "0.0.0-standin",
        });

    // ---- Packages ----

    private string PackagePath(int deploymentId, string packageName)
    {
        return Path.Combine(options.WorkRoot, "packages", deploymentId.ToString(), Path.GetFileName(packageName.Replace('\\', '/')));
    }

    private string DeploymentDirectory(int deploymentId)
    {
        return Path.Combine(options.WorkRoot, "deployments", deploymentId.ToString());
    }

    private string ExtractionDirectory(int deploymentId, string identifier, string version)
    {
        return Path.Combine(DeploymentDirectory(deploymentId), $"{identifier}.{version}");
    }

    public override async Task<PackageUploadResponse> UploadPackage(IAsyncStreamReader<PackageUploadRequest> requestStream, ServerCallContext context)
    {
        // the header comes first, then the chunks
        await requestStream.MoveNext(context.CancellationToken);
        var header = requestStream.Current.Header;
        Authorize(header.Thumbprint);
        var target = PackagePath(header.DeploymentId, header.PackageName);

        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        var partial = target + ".partial";
        var complete = false;
        try
        {
            long received = 0;
            using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
            await using (var file = new FileStream(partial, FileMode.Create, FileAccess.Write, FileShare.None, 1 << 16, useAsync: true))
            {
                while (await requestStream.MoveNext(context.CancellationToken))
                {
                    var data = requestStream.Current.Chunk.Data.Memory;
                    hash.AppendData(data.Span);
                    await file.WriteAsync(data, context.CancellationToken);
                    received += data.Length;
                }
            }

            var actual = Convert.ToHexString(hash.GetHashAndReset());
            string? error = null;
            if (received != header.TotalSizeBytes)
            {
                error = $"size mismatch for '{header.PackageName}': received {received} bytes, header declared {header.TotalSizeBytes}";
            }
            else if (!string.Equals(actual, header.Sha256Hex?.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                error = $"SHA-256 mismatch for '{header.PackageName}': received {actual}, header declared {header.Sha256Hex}";
            }
            if (error != null)
            {
                return new PackageUploadResponse { Success = false, ErrorMessage = error };
            }

            File.Move(partial, target, overwrite: true);
            complete = true;
            Console.WriteLine($"Upload: stored {target} ({received} bytes)");
            return new PackageUploadResponse { Success = true };
        }
        finally
        {
            if (!complete)
            {
                File.Delete(partial);
            }
        }
    }

    public override Task<PackageExtractResponse> ExtractPackage(PackageExtractRequest request, ServerCallContext context)
    {
        Authorize(request.Thumbprint);
        var package = PackagePath(request.DeploymentId, request.PackageName);
        if (!File.Exists(package))
        {
            return Task.FromResult(new PackageExtractResponse
            {
                Success = false,
                ErrorMessage = $"package '{request.PackageName}' was not uploaded for deployment {request.DeploymentId}",
            });
        }

        try
        {
            var destination = ExtractionDirectory(request.DeploymentId, request.PackageIdentifier, request.PackageVersion);
            if (Directory.Exists(destination))
            {
                Directory.Delete(destination, recursive: true);
            }
            Directory.CreateDirectory(destination);
            var root = Path.GetFullPath(destination) + Path.DirectorySeparatorChar;
            var isNupkg = package.EndsWith(".nupkg", StringComparison.OrdinalIgnoreCase);
            var count = 0;

            using var archive = ZipFile.OpenRead(package);
            foreach (var entry in archive.Entries)
            {
                var name = entry.FullName.Replace('\\', '/');
                if (IsNuGetMetadata(name))
                {
                    continue;
                }
                if (isNupkg)
                {
                    name = Uri.UnescapeDataString(name);
                }
                var full = Path.GetFullPath(Path.Combine(destination, name));
                if (!full.StartsWith(root, StringComparison.Ordinal))
                {
                    throw new IOException($"entry '{entry.FullName}' would be written outside the extraction directory");
                }
                if (name.EndsWith('/'))
                {
                    Directory.CreateDirectory(full);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(full)!);
                entry.ExtractToFile(full, overwrite: true);
                count++;
            }
            Console.WriteLine($"Extract: {count} files from {package} into {destination}");
            return Task.FromResult(new PackageExtractResponse { Success = true, FilesExtracted = count });
        }
        catch (Exception e) when (e is IOException or InvalidDataException or UnauthorizedAccessException)
        {
            return Task.FromResult(new PackageExtractResponse { Success = false, ErrorMessage = $"extraction failed: {e.Message}" });
        }
    }

    private static bool IsNuGetMetadata(string name)
    {
        return name.Equals("[Content_Types].xml", StringComparison.OrdinalIgnoreCase)
            || name.StartsWith("_rels/", StringComparison.OrdinalIgnoreCase)
            || name.StartsWith("package/", StringComparison.OrdinalIgnoreCase)
            || (!name.Contains('/') && name.EndsWith(".nuspec", StringComparison.OrdinalIgnoreCase));
    }

    // ---- Variables ----

    private sealed record Snapshot(List<SnapshotVariable>? Variables);
    private sealed record SnapshotVariable(string? Name, List<SnapshotValue>? Values);
    private sealed record SnapshotValue(string? Value, bool IsSensitive, SnapshotScope? Scope);
    private sealed record SnapshotScope(List<int>? Environment);

    public override Task<VariableSubstitutionResponse> SubstituteVariables(VariableSubstitutionRequest request, ServerCallContext context)
    {
        Authorize(request.Thumbprint);
        return Task.FromResult(Substitute(request));
    }

    private VariableSubstitutionResponse Substitute(VariableSubstitutionRequest request)
    {
        static VariableSubstitutionResponse Fail(string message) => new() { Success = false, ErrorMessage = message };

        var directory = ExtractionDirectory(request.DeploymentId, request.PackageIdentifier, request.PackageVersion);
        if (!Directory.Exists(directory))
        {
            return Fail($"package '{request.PackageIdentifier}.{request.PackageVersion}' has not been extracted for deployment {request.DeploymentId}");
        }

        Snapshot? snapshot;
        try
        {
            snapshot = string.IsNullOrWhiteSpace(request.VariableSnapshot)
                ? new Snapshot(null)
                : JsonSerializer.Deserialize<Snapshot>(request.VariableSnapshot, SnapshotJson);
        }
        catch (JsonException e)
        {
            return Fail($"variable snapshot is not valid JSON: {e.Message}");
        }

        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var variable in snapshot?.Variables ?? [])
        {
            if (string.IsNullOrEmpty(variable.Name) || values.ContainsKey(variable.Name))
            {
                continue;
            }
            var candidates = variable.Values ?? [];
            var chosen = candidates.FirstOrDefault(v => v.Scope?.Environment?.Contains(request.TargetEnvironment) == true)
                ?? candidates.FirstOrDefault(v => v.Scope?.Environment is null or { Count: 0 });
            if (chosen == null)
            {
                continue;
            }
            if (!chosen.IsSensitive)
            {
                values[variable.Name] = chosen.Value ?? "";
                continue;
            }
            try
            {
                values[variable.Name] = Decrypt(chosen.Value ?? "", request.DecryptionKey);
            }
            catch (Exception e) when (e is FormatException or CryptographicException or ArgumentException)
            {
                return Fail($"could not decrypt sensitive variable '{variable.Name}': {e.Message}");
            }
        }

        var files = new List<(string Relative, string Full)>();
        foreach (var line in request.TargetFiles.Split('\n'))
        {
            var relative = line.Trim().Replace('\\', '/');
            if (relative.Length == 0)
            {
                continue;
            }
            var full = Path.Combine(directory, relative);
            if (!File.Exists(full))
            {
                return Fail($"target file '{relative}' was not found in {directory}");
            }
            files.Add((relative, full));
        }

        var processed = 0;
        foreach (var (relative, full) in files)
        {
            var text = File.ReadAllText(full);
            var replaced = TokenPattern.Replace(text, m => values.TryGetValue(m.Groups[1].Value, out var v) ? v : m.Value);
            if (replaced == text)
            {
                continue;
            }
            File.WriteAllText(full, replaced);
            processed++;
        }
        Console.WriteLine($"Substitute: {processed} of {files.Count} files rewritten in {directory}");
        return new VariableSubstitutionResponse { Success = true, FilesProcessed = processed };
    }

    private static string Decrypt(string stored, string base64Key)
    {
        var parts = stored.Split('|');
        if (parts.Length != 2)
        {
            throw new FormatException("value is not '<ciphertext>|<iv>'");
        }
        var key = Convert.FromBase64String(base64Key);
        var cipher = Convert.FromBase64String(parts[0]);
        var iv = Convert.FromBase64String(parts[1]);
        if (cipher.Length < 16)
        {
            throw new FormatException("ciphertext is shorter than the authentication tag");
        }
        var plain = new byte[cipher.Length - 16];
        using var aes = new AesGcm(key, 16);
        aes.Decrypt(iv, cipher[..^16], cipher[^16..], plain);
        return Encoding.UTF8.GetString(plain);
    }

    // ---- Config transforms, certificates, IIS ----

    public override Task<ConfigTransformResponse> TransformConfigurationFiles(ConfigTransformRequest request, ServerCallContext context)
    {
        Authorize(request.Thumbprint);
        static ConfigTransformResponse Fail(string message) => new() { Success = false, ErrorMessage = message };

        var directory = ExtractionDirectory(request.DeploymentId, request.PackageIdentifier, request.PackageVersion);
        if (!Directory.Exists(directory))
        {
            return Task.FromResult(Fail($"package '{request.PackageIdentifier}.{request.PackageVersion}' has not been extracted for deployment {request.DeploymentId}"));
        }
        var transforms = new List<(string Transform, string Target)>();
        if (request.AutoRunTransforms)
        {
            // X.config is transformed by its sibling X.<environment>.config
            foreach (var target in Directory.GetFiles(directory, "*.config", SearchOption.AllDirectories))
            {
                var transform = Path.ChangeExtension(target, $"{request.EnvironmentName}.config");
                if (File.Exists(transform))
                {
                    transforms.Add((transform, target));
                }
            }
        }
        foreach (var line in request.AdditionalTransforms.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var parts = line.Replace('\\', '/').Split("=>", 2, StringSplitOptions.TrimEntries);
            transforms.Add((Path.Combine(directory, parts[0]), Path.Combine(directory, parts[^1])));
        }

        foreach (var (transform, target) in transforms)
        {
            try
            {
                using var document = new XmlTransformableDocument { PreserveWhitespace = true };
                document.Load(target);
                using var transformation = new XmlTransformation(transform);
                transformation.Apply(document); // with no logger a failing transform throws
                document.Save(target);
            }
            catch (Exception e) when (e is IOException or XmlException or XmlTransformationException)
            {
                return Task.FromResult(Fail($"transform '{Path.GetRelativePath(directory, transform)}' failed: {e.Message}"));
            }
        }
        var details = string.Join(", ", transforms.Select(t => $"{Path.GetRelativePath(directory, t.Transform)} => {Path.GetRelativePath(directory, t.Target)}"));
        Console.WriteLine($"Transform: {details} in {directory}");
        return Task.FromResult(new ConfigTransformResponse { Success = true, FilesTransformed = transforms.Count, Details = details });
    }

    public override Task<InstallCertificateResponse> InstallCertificate(InstallCertificateRequest request, ServerCallContext context)
    {
        Authorize(request.Thumbprint);
        try
        {
            var data = request.CertificateData.ToByteArray();
            var pem = Encoding.ASCII.GetString(data);
            // the formats the server's certificate library stores: Pfx, Pem (with or without its key) or Der
            using var certificate = request.CertificateFormat switch
            {
                "Pfx" => X509CertificateLoader.LoadPkcs12(data, request.CertificatePassword,
                    X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet),
                "Pem" => pem.Contains("ENCRYPTED PRIVATE KEY") ? X509Certificate2.CreateFromEncryptedPem(pem, pem, request.CertificatePassword)
                    : pem.Contains("PRIVATE KEY") ? X509Certificate2.CreateFromPem(pem, pem) : X509Certificate2.CreateFromPem(pem),
                _ => X509CertificateLoader.LoadCertificate(data),
            };
            using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            Console.WriteLine($"Certificate: installed {certificate.Thumbprint} ({certificate.Subject}) in CurrentUser/My");
            return Task.FromResult(new InstallCertificateResponse { Success = true, InstalledThumbprint = certificate.Thumbprint });
        }
        catch (Exception e) when (e is CryptographicException or ArgumentException)
        {
            return Task.FromResult(new InstallCertificateResponse { Success = false, ErrorMessage = $"certificate install failed: {e.Message}" });
        }
    }

    public override async Task<SetIISPropertiesResponse> SetIISProperties(SetIISPropertiesRequest request, ServerCallContext context)
    {
        Authorize(request.Thumbprint);
        JsonElement properties;
        try
        {
            properties = JsonSerializer.Deserialize<JsonElement>(
                string.IsNullOrWhiteSpace(request.ActionProperties) ? "{}" : request.ActionProperties);
        }
        catch (JsonException e)
        {
            return new SetIISPropertiesResponse { Success = false, ErrorMessage = $"action_properties is not valid JSON: {e.Message}" };
        }

        string? site = null;
        if (properties.ValueKind == JsonValueKind.Object)
        {
            site = properties.EnumerateObject()
                .FirstOrDefault(p => p.Name.Equals("ActionIisWebSiteWebSiteName", StringComparison.OrdinalIgnoreCase))
                .Value is { ValueKind: JsonValueKind.String } value ? value.GetString() : null;
        }
        if (string.IsNullOrWhiteSpace(site))
        {
            site = string.IsNullOrWhiteSpace(request.PackageIdentifier) ? "site" : request.PackageIdentifier;
        }

        var physicalPath = ExtractionDirectory(request.DeploymentId, request.PackageIdentifier, request.PackageVersion);

        var safeSite = string.Concat(site.Select(c => char.IsLetterOrDigit(c) || c is '-' or '_' or '.' ? c : '_'));
        var record = Path.Combine(options.WorkRoot, "iis", $"{request.DeploymentId}-{safeSite}.json");
        Directory.CreateDirectory(Path.GetDirectoryName(record)!);
        await File.WriteAllTextAsync(record, JsonSerializer.Serialize(new
        {
            Site = site,
            PhysicalPath = physicalPath,
            request.DeploymentId,
            request.ReleaseVersion,
            request.ProjectName,
            request.PackageName,
            request.TimeoutSecondsPerPhase,
            ActionProperties = properties,
        }, new JsonSerializerOptions { WriteIndented = true }));
        Console.WriteLine($"IIS: recorded site '{site}' in {record}");
        return new SetIISPropertiesResponse
        {
            Success = true,
            SuccessMessage = $"IIS not available on this Linux stand-in; recorded site '{site}'",
        };
    }
}

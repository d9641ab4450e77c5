/*
 * Sends deployment work to a remote agent over gRPC, one call per public method. Each method opens
 * its own channel to the agent, pinned to the agent's stored certificate thumbprint, and disposes
 * it when the method returns, so the class keeps no connection state between calls. Each request
 * also carries the thumbprint of the local "pelvaRia Server" certificate, plus the deployment id,
 * release version and project name. UploadPackage is the only streaming call: it sends one header
 * message with size and SHA-256, then the file in chunks of up to 1 MiB. The other methods are
 * unary and map their arguments onto a single request, replacing nulls with empty strings or
 * defaults.
 */
using static prireNo.Agent;
using prireNo.Data.Models;
using prireNo.Interfaces;
using prireNo.Models.Process;
using prireNo.Services.Certificate;
using prireNo.Services.Validation;
using Grpc.Core;
using System.Text.Json;
using Google.Protobuf;
using Grpc.Net.Client;
using System.Net.Http;
using System.Net.Sockets;
using System.Buffers;
using System.IO.Pipelines;
using prireNo.Models;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace prireNo.Services.Agent;

/// <summary>
/// Holds no fields, so instances carry no state and calls on one instance do not depend on each
/// other.
/// </summary>
public class AgentService : IAgentService
{
    /// <summary>
    /// Chunk size for package upload streaming (1 MiB).
    /// </summary>
    private const int ChunkBytes = 1024 * 1024;

    /// <summary>
    /// Upper bound on a single gRPC message (send and receive).
    /// </summary>
    private const int MaxFrameBytes = 4 * 1024 * 1024;

    /// <summary>
    /// Clamps the per-phase timeout (seconds) to [1, 3600] and falls back
    /// to <paramref name="defaultSeconds"/> when the caller passes a value of 0 or less.
    /// </summary>
    private static int ResolveTimeoutSeconds(int raw, int defaultSeconds)
    {
        // A zero or negative value means "not set", so ResolveTimeoutSeconds(0, 60) and
        // ResolveTimeoutSeconds(-5, 30) return 60 and 30 without clamping.
        if (raw <= 0) return defaultSeconds;
        // Positive values are clamped, so 90 passes through unchanged while it is within the
        // validator's maximum, and anything above that maximum is cut down to it.
        return Math.Clamp(raw, 1, ProcessValidator.MaxTimeoutSeconds);
    }

    /// <summary>
    /// Creates a GrpcChannel with certificate thumbprint pinning.
    /// The server certificate is validated by comparing its SHA-1
    /// thumbprint against the expected value stored in the database,
    /// regardless of whether it chains to a trusted CA.
    /// </summary>
    private static GrpcChannel CreateChannel(string targetHostname, int targetPort, string targetThumbprint)
    {
        // The callback replaces default TLS validation entirely, so chain and name errors in the
        // errors argument are ignored and only the thumbprint match decides.
        var httpHandler = new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
            {
                if (cert == null) return false;
                // GetCertHashString yields uppercase hex of the SHA-1 hash, and the
                // case-insensitive comparison lets a lowercase stored thumbprint match too.
                return cert.GetCertHashString()?.Equals(targetThumbprint, StringComparison.OrdinalIgnoreCase) == true;
            }
        };

        // DisposeHttpClient ties the handler's lifetime to the channel, so disposing the channel
        // also releases the pinned handler.
        return GrpcChannel.ForAddress($"https://{targetHostname}:{targetPort}", new GrpcChannelOptions
        {
            HttpHandler = httpHandler,
            DisposeHttpClient = true,
            MaxSendMessageSize = MaxFrameBytes,
            MaxReceiveMessageSize = MaxFrameBytes,
        });
    }
    /// <summary>
    /// Uploads the package file to the agent and returns the agent's single response once the whole
    /// stream is sent.
    /// </summary>
    public async Task<PackageUploadResponse> UploadPackage(string targetHostname, int targetPort, string targetThumbprint, string packageFileName, string packageFilePath, int deploymentId, string releaseVersion, string projectName)
    {
        // The channel stays alive until the response is awaited at the end, because the using
        // declaration disposes it only on method exit.
        using var channel = CreateChannel(targetHostname, targetPort, targetThumbprint);
        var client = new prireNo.Agent.AgentClient(channel);

        var certificateService = new CertificateService();
        // The local server certificate is loaded only for its thumbprint, which every request
        // below carries to the agent.
        var certificate = certificateService.LoadCertificate("pelvaRia Server");

        // Checked before the streaming call is opened, so a missing file fails without contacting
        // the agent.
        if (!File.Exists(packageFilePath))
        {
            throw new FileNotFoundException($"Package file not found at path: {packageFilePath}");
        }

        // Size and hash come from reads made before streaming, so the file must not change until
        // the upload finishes or the header will not match the bytes sent.
        var totalSize = new FileInfo(packageFilePath).Length;
        var sha256 = await ComputeFileSha256HexAsync(packageFilePath);

        // Opens a client-streaming call in which every message goes out through RequestStream and
        // one response comes back at the end.
        using var call = client.UploadPackage();

        // Header first: identifies the package and carries the
        // size and integrity hash of the bytes that follow.
        await call.RequestStream.WriteAsync(new PackageUploadRequest
        {
            Header = new PackageUploadHeader
            {
                Thumbprint = certificate.Thumbprint,
                PackageName = packageFileName,
                DeploymentId = deploymentId,
                ReleaseVersion = releaseVersion,
                ProjectName = projectName,
                TotalSizeBytes = totalSize,
                Sha256Hex = sha256,
            }
        });

        // Rent may hand back an array longer than requested, which is why the read below is
        // bounded to ChunkBytes via AsMemory.
        var buffer = ArrayPool<byte>.Shared.Rent(ChunkBytes);
        try
        {
            await using var fs = new FileStream(packageFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: ChunkBytes, useAsync: true);
            int bytesRead;
            // ReadAsync may return fewer bytes than asked, so chunks are at most 1 MiB; for a 2.5
            // MiB file this is typically 1, 1 and 0.5 MiB, and the loop ends when a read returns
            // 0.
            while ((bytesRead = await fs.ReadAsync(buffer.AsMemory(0, ChunkBytes))) > 0)
            {
                // The bytes are copied out because the same pooled buffer is overwritten on the
                // next read.
                var chunk = ByteString.CopyFrom(buffer, 0, bytesRead);
                await call.RequestStream.WriteAsync(new PackageUploadRequest
                {
                    Chunk = new PackageUploadChunk { Data = chunk }
                });
            }
        }
        finally
        {
            // Returning the buffer in finally keeps the pool intact even when a read or write
            // throws.
            ArrayPool<byte>.Shared.Return(buffer);
        }

        // Completing the request stream tells the agent no more chunks follow; awaiting
        // ResponseAsync before that would wait for a reply the agent has no reason to send yet.
        await call.RequestStream.CompleteAsync();
        return await call.ResponseAsync;
    }

    /// <summary>
    /// Streams the file through SHA-256 without buffering the whole
    /// thing in memory. Returned as an uppercase hex string.
    /// </summary>
    private static async Task<string> ComputeFileSha256HexAsync(string path)
    {
        using var sha = System.Security.Cryptography.SHA256.Create();
        await using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read,
            bufferSize: ChunkBytes, useAsync: true);
        // ComputeHashAsync reads the stream to the end in buffered blocks, so memory use does not
        // grow with file size.
        var hash = await sha.ComputeHashAsync(fs);
        // Convert.ToHexString produces uppercase hex, e.g. 32 hash bytes become 64 characters.
        return Convert.ToHexString(hash);
    }

    /// <summary>
    /// Asks the agent to extract a package, identified by file name, package identifier and
    /// version.
    /// </summary>
    public async Task<PackageExtractResponse> ExtractPackage(string targetHostname, int targetPort, string targetThumbprint, Package package, int deploymentId, string releaseVersion, string projectName)
    {
        using var channel = CreateChannel(targetHostname, targetPort, targetThumbprint);
        var client = new prireNo.Agent.AgentClient(channel);

        var certificateService = new CertificateService();
        var certificate = certificateService.LoadCertificate("pelvaRia Server");

        return await client.ExtractPackageAsync(new PackageExtractRequest
        {
            Thumbprint = certificate.Thumbprint,
            PackageName = package.FileName,
            PackageIdentifier = package.PackageIdentification,
            PackageVersion = package.Version,
            DeploymentId = deploymentId,
            ReleaseVersion = releaseVersion,
            ProjectName = projectName
        });
    }

    /// <summary>
    /// Sends the variables snapshot and its decryption key; the list of target files is read from
    /// the step's first action only, so the step must have at least one action.
    /// </summary>
    public async Task<VariableSubstitutionResponse> SubstituteVariables(string targetHostname, int targetPort, string targetThumbprint, string variablesSnapshot, Package package, Step step, string decryptionKey, Data.Models.Environment environment, int deploymentId, string releaseVersion, string projectName)
    {
        using var channel = CreateChannel(targetHostname, targetPort, targetThumbprint);
        var client = new prireNo.Agent.AgentClient(channel);

        var certificateService = new CertificateService();
        var certificate = certificateService.LoadCertificate("pelvaRia Server");

        return await client.SubstituteVariablesAsync(new VariableSubstitutionRequest
        {
            Thumbprint = certificate.Thumbprint,
            DecryptionKey = decryptionKey,
            TargetFiles = step.StepActions[0].Properties.ActionPackageSubstituteVariablesInFiles,
            VariableSnapshot = variablesSnapshot,
            PackageIdentifier = package.PackageIdentification,
            PackageName = package.FileName,
            PackageVersion = package.Version,
            TargetEnvironment = environment.Id,
            DeploymentId = deploymentId,
            ReleaseVersion = releaseVersion,
            ProjectName = projectName
        });
    }

    /// <summary>
    /// Passes the action properties as a JSON string built with default System.Text.Json options,
    /// with a per-phase timeout defaulting to 60 seconds.
    /// </summary>
    public async Task<SetIISPropertiesResponse> SetIISProperties(string targetHostname, int targetPort, string targetThumbprint, Package package, ActionProperties actionProperties, int deploymentId, string releaseVersion, string projectName, int timeoutSecondsPerPhase)
    {
        using var channel = CreateChannel(targetHostname, targetPort, targetThumbprint);
        var client = new prireNo.Agent.AgentClient(channel);

        var certificateService = new CertificateService();
        var certificate = certificateService.LoadCertificate("pelvaRia Server");

        return await client.SetIISPropertiesAsync(new SetIISPropertiesRequest
        {
            Thumbprint = certificate.Thumbprint,
            PackageName = package.FileName,
            PackageIdentifier = package.PackageIdentification,
            PackageVersion = package.Version,
            ActionProperties = JsonSerializer.Serialize(actionProperties) ,
            DeploymentId = deploymentId,
            ReleaseVersion = releaseVersion,
            ProjectName = projectName,
            TimeoutSecondsPerPhase = ResolveTimeoutSeconds(timeoutSecondsPerPhase, defaultSeconds: 60),
        });
    }

    /// <summary>
    /// Runs a script on the agent, with the timeout resolved the same way as for IIS properties and
    /// defaulting to 60 seconds.
    /// </summary>
    public async Task<ExecutePowerShellScriptResponse> ExecutePowerShellScript(
        string targetHostname,
        int targetPort,
        string targetThumbprint,
        string scriptBody,
        IReadOnlyDictionary<string, string>? sensitiveEnvVars,
        int deploymentId,
        string releaseVersion,
        string projectName,
        int timeoutSeconds)
    {
        using var channel = CreateChannel(targetHostname, targetPort, targetThumbprint);
        var client = new prireNo.Agent.AgentClient(channel);

        var certificateService = new CertificateService();
        var certificate = certificateService.LoadCertificate("pelvaRia Server");

        var request = new ExecutePowerShellScriptRequest
        {
            Thumbprint = certificate.Thumbprint,
            ScriptBody = scriptBody,
            DeploymentId = deploymentId,
            ReleaseVersion = releaseVersion,
            ProjectName = projectName,
            TimeoutSeconds = ResolveTimeoutSeconds(timeoutSeconds, defaultSeconds: 60),
        };
        // A null dictionary sends no extra variables; otherwise each entry is copied into the
        // request's protobuf map.
        if (sensitiveEnvVars != null)
        {
            foreach (var kvp in sensitiveEnvVars)
            {
                // Indexer assignment rather than Add means a key set twice keeps the last value
                // instead of throwing.
                request.SensitiveEnvVars[kvp.Key] = kvp.Value;
            }
        }

        return await client.ExecutePowerShellScriptAsync(request);
    }

    /// <summary>
    /// Sends certificate bytes, format and optional password for installation on the agent.
    /// </summary>
    public async Task<InstallCertificateResponse> InstallCertificate(
        string targetHostname,
        int targetPort,
        string targetThumbprint,
        byte[] certificateData,
        string? certificatePassword,
        string certificateFormat,
        int deploymentId,
        string releaseVersion,
        string projectName)
    {
        using var channel = CreateChannel(targetHostname, targetPort, targetThumbprint);
        var client = new prireNo.Agent.AgentClient(channel);

        var certificateService = new CertificateService();
        var certificate = certificateService.LoadCertificate("pelvaRia Server");

        return await client.InstallCertificateAsync(new InstallCertificateRequest
        {
            Thumbprint = certificate.Thumbprint,
            CertificateData = Google.Protobuf.ByteString.CopyFrom(certificateData),
            CertificatePassword = certificatePassword ?? string.Empty,
            CertificateFormat = certificateFormat,
            DeploymentId = deploymentId,
            ReleaseVersion = releaseVersion,
            ProjectName = projectName
        });
    }

    /// <summary>
    /// Dispatches an HTTP step to the agent. Mirrors
    /// <see cref="SetIISProperties"/> in timeout handling, channel
    /// creation and request shape construction. The timeout
    /// defaults to 30 seconds.
    /// </summary>
    public async Task<ExecuteHttpRequestResponse> ExecuteHttpRequest(
        string targetHostname,
        int targetPort,
        string targetThumbprint,
        ActionProperties resolvedProperties,
        int deploymentId,
        string releaseVersion,
        string projectName)
    {
        // Builds the HTTP request from properties that are already resolved, applying defaults for
        // any blank values.
        using var channel = CreateChannel(targetHostname, targetPort, targetThumbprint);
        var client = new prireNo.Agent.AgentClient(channel);

        var certificateService = new CertificateService();
        var certificate = certificateService.LoadCertificate("pelvaRia Server");

        var request = new ExecuteHttpRequestRequest
        {
            Thumbprint = certificate.Thumbprint,
            DeploymentId = deploymentId,
            ReleaseVersion = releaseVersion,
            ProjectName = projectName,
            Url = resolvedProperties.ActionHttpUrl ?? string.Empty,
            Method = string.IsNullOrWhiteSpace(resolvedProperties.ActionHttpMethod) ? "GET" : resolvedProperties.ActionHttpMethod,
            HeadersJson = resolvedProperties.ActionHttpHeaders ?? string.Empty,
            Body = resolvedProperties.ActionHttpBody ?? string.Empty,
            AuthType = string.IsNullOrWhiteSpace(resolvedProperties.ActionHttpAuthType) ? "None" : resolvedProperties.ActionHttpAuthType,
            AuthUsername = resolvedProperties.ActionHttpAuthUsername ?? string.Empty,
            AuthSecret = resolvedProperties.ActionHttpAuthSecret ?? string.Empty,
            TimeoutSeconds = ResolveTimeoutSeconds(resolvedProperties.ActionHttpTimeoutSeconds, defaultSeconds: 30),
            ExpectedStatusCodes = resolvedProperties.ActionHttpExpectedStatusCodes ?? string.Empty,
            FailOnNonSuccess = resolvedProperties.ActionHttpFailOnNonSuccess,
            CaptureResponseBody = resolvedProperties.ActionHttpCaptureResponseBody,
            LogRequestBody = resolvedProperties.ActionHttpLogRequestBody,
        };

        return await client.ExecuteHttpRequestAsync(request);
    }

    /// <summary>
    /// Asks the agent to run configuration transforms for a package in the named environment,
    /// optionally with extra transform definitions.
    /// </summary>
    public async Task<ConfigTransformResponse> TransformConfigurationFiles(
        string targetHostname,
        int targetPort,
        string targetThumbprint,
        string environmentName,
        bool autoRunTransforms,
        string? additionalTransforms,
        Package package,
        int deploymentId,
        string releaseVersion,
        string projectName)
    {
        using var channel = CreateChannel(targetHostname, targetPort, targetThumbprint);
        var client = new prireNo.Agent.AgentClient(channel);

        var certificateService = new CertificateService();
        var certificate = certificateService.LoadCertificate("pelvaRia Server");

        return await client.TransformConfigurationFilesAsync(new ConfigTransformRequest
        {
            Thumbprint = certificate.Thumbprint,
            EnvironmentName = environmentName,
            AutoRunTransforms = autoRunTransforms,
            AdditionalTransforms = additionalTransforms ?? string.Empty,
            PackageName = package.FileName,
            PackageIdentifier = package.PackageIdentification,
            PackageVersion = package.Version,
            DeploymentId = deploymentId,
            ReleaseVersion = releaseVersion,
            ProjectName = projectName
        });
    }
}

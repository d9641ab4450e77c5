// Stand-in for the remote pelvaRia agent (the real one runs on Windows deployment targets). It is used on this Linux
// machine so that the server's deployment and health-check code has a gRPC agent to talk to. It does the real work
// where Linux can (files, packages, variables, certificates, pwsh scripts, HTTP); IIS is not rebuilt.
// This file: command-line options, the agent's TLS certificate, Kestrel (HTTP/2 + TLS on loopback) and the gRPC service.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace pelvaRia.Agent;

public sealed class AgentOptions
{
    public int Port { get; set; } = 5443;
    public string TrustedServerThumbprint { get; set; } = "";
    public string WorkRoot { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "agent-work");
    public X509Certificate2 Certificate { get; set; } = null!;

    public static AgentOptions Parse(string[] args)
    {
        var options = new AgentOptions();
        for (var i = 0; i < args.Length; i++)
        {
            if (i + 1 >= args.Length)
            {
                throw new ArgumentException($"option '{args[i]}' needs a value");
            }
            var name = args[i];
            var value = args[++i];
            switch (name)
            {
                case "--port":
                    options.Port = int.Parse(value);
                    break;
                case "--trusted-server-thumbprint":
                    options.TrustedServerThumbprint = value.Trim();
                    break;
                case "--work-root":
                    options.WorkRoot = Path.GetFullPath(value);
                    break;
                default:
                    throw new ArgumentException($"unknown option '{name}'");
            }
        }
        if (string.IsNullOrWhiteSpace(options.TrustedServerThumbprint))
        {
            throw new ArgumentException("--trusted-server-thumbprint is required");
        }
        return options;
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        AgentOptions options;
        try
        {
            options = AgentOptions.Parse(args);
        }
        catch (Exception e) when (e is ArgumentException or FormatException)
        {
            Console.Error.WriteLine($"error: {e.Message}");
            Console.Error.WriteLine("usage: pelvaRia.Agent --trusted-server-thumbprint <THUMBPRINT> [--port 5443] "
                + "[--work-root <dir>]");
            return 2;
        }

        Directory.CreateDirectory(options.WorkRoot);
        options.Certificate = LoadOrCreateCertificate(Path.Combine(options.WorkRoot, "agent.pfx"));

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = [] });
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, options.Port, listen =>
        {
            listen.Protocols = HttpProtocols.Http2;
            listen.UseHttps(options.Certificate);
        }));
        builder.Services.AddSingleton(options);
        builder.Services.AddSingleton<prireNo.Services.Deployment.ServerPowerShellRunner>();
        builder.Services.AddSingleton<prireNo.Services.Deployment.ServerHttpRequestService>();
        builder.Services.AddHttpClient("prireNoHttpStep")
            .ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler { AllowAutoRedirect = false });
        builder.Services.AddGrpc(grpc =>
        {
            grpc.MaxReceiveMessageSize = 16 * 1024 * 1024;
            grpc.MaxSendMessageSize = 16 * 1024 * 1024;
            grpc.EnableDetailedErrors = true;
        });

        var app = builder.Build();
        app.MapGrpcService<AgentImpl>();

        Console.WriteLine($"Agent certificate thumbprint: {options.Certificate.Thumbprint}");
        Console.WriteLine($"Listening on https://127.0.0.1:{options.Port} (HTTP/2, gRPC service agent.Agent)");
        Console.WriteLine($"Work root: {options.WorkRoot}");
        app.Run();
        return 0;
    }

    private static X509Certificate2 LoadOrCreateCertificate(string path)
    {
        if (!File.Exists(path))
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=pelvaRia Agent (stand-in)", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            san.AddDnsName("localhost");
            san.AddDnsName(System.Environment.MachineName);
            san.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(san.Build());
            request.CertificateExtensions.Add(new X509KeyUsageExtension(
                X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllBytes(path, created.Export(X509ContentType.Pfx));
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            }
            Console.WriteLine($"Generated self-signed agent certificate: {path}");
        }
        return X509CertificateLoader.LoadPkcs12FromFile(path, null);
    }
}

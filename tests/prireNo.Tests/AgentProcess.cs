using System.Diagnostics;
using System.Text.RegularExpressions;
using prireNo.Services.Certificate;

namespace prireNo.Tests;

/// <summary>
/// The stand-in agent (stubs/pelvaRia.Agent) on a free loopback port, trusting the server certificate that the
/// server's first start creates.
/// </summary>
public sealed class AgentProcess : IDisposable
{
    // test classes run in parallel: only one may create the server certificate
    private static readonly object CertificateLock = new();

    private readonly Process process;

    public AgentProcess()
    {
        System.Security.Cryptography.X509Certificates.X509Certificate2? serverCertificate;
        lock (CertificateLock)
        {
            var certificates = new CertificateService();
            serverCertificate = certificates.LoadCertificate("pelvaRia Server");
            if (serverCertificate == null)
            {
                serverCertificate = certificates.GenerateCertificate("pelvaRia Server");
                certificates.SaveCertificate(serverCertificate);
            }
        }
        Port = ServerProcess.FreePort();
        WorkRoot = Directory.CreateTempSubdirectory("pelvaria-agent-").FullName;
        var agent = Path.Combine(ServerProcess.RepositoryRoot, "stubs", "pelvaRia.Agent", "bin", ServerProcess.Configuration, "net10.0", "pelvaRia.Agent.dll");
        process = Process.Start(new ProcessStartInfo("dotnet",
            $"{agent} --port {Port} --trusted-server-thumbprint {serverCertificate.Thumbprint} --work-root {WorkRoot}")
        {
            RedirectStandardOutput = true
        })!;
        string? line;
        while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("Application started"))
        {
            var match = Regex.Match(line, "Agent certificate thumbprint: (\\w+)");
            if (match.Success)
            {
                Thumbprint = match.Groups[1].Value;
            }
        }
        Assert.NotNull(line);
        _ = process.StandardOutput.ReadToEndAsync();
    }

    public int Port { get; }

    public string Thumbprint { get; } = "";

    public string WorkRoot { get; }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        process.Dispose();
        Directory.Delete(WorkRoot, true);
    }
}

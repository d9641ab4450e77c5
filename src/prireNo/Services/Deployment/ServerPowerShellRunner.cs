using System.ComponentModel;
using System.Diagnostics;
using System.Text;

namespace prireNo.Services.Deployment;

/// <summary>
/// Runs a script action on the server itself with PowerShell 7 (<c>pwsh</c>).
/// </summary>
public class ServerPowerShellRunner
{
    private const int MaxOutputLength = 64 * 1024;
    private readonly ILogger<ServerPowerShellRunner> _logger;

    public ServerPowerShellRunner(ILogger<ServerPowerShellRunner> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Runs the script with the given environment variables and kills it after the timeout (default 60 s, clamped to [1,3600]).
    /// Throws <see cref="OperationCanceledException"/> when <paramref name="cancellationToken"/> is cancelled.
    /// </summary>
    public async Task<ExecutePowerShellScriptResponse> RunAsync(string scriptBody, IReadOnlyDictionary<string, string>? environmentVariables, int timeoutSeconds, CancellationToken cancellationToken)
    {
        timeoutSeconds = Math.Clamp(timeoutSeconds <= 0 ? 60 : timeoutSeconds, 1, 3600);
        var executable = ResolveExecutable();
        var scriptPath = Path.Combine(Path.GetTempPath(), $"prireNo-{Guid.NewGuid():N}.ps1");
        try
        {
            await File.WriteAllTextAsync(scriptPath, scriptBody ?? "", new UTF8Encoding(true), cancellationToken);
            var startInfo = new ProcessStartInfo(executable)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8
            };
            foreach (var argument in new[] { "-NoLogo", "-NoProfile", "-NonInteractive", "-File", scriptPath })
            {
                startInfo.ArgumentList.Add(argument);
            }

            // Plain text instead of ANSI colour sequences in the captured output.
            startInfo.Environment["NO_COLOR"] = "1";
            foreach (var variable in environmentVariables ?? new Dictionary<string, string>())
            {
                startInfo.Environment[variable.Key] = variable.Value;
            }

            _logger.LogInformation("Running server-side script with {Executable}, timeout {Timeout} s, {Count} environment variable(s).", executable, timeoutSeconds, environmentVariables?.Count ?? 0);
            using var process = new Process { StartInfo = startInfo };
            try
            {
                process.Start();
            }
            catch (Exception ex) when (ex is Win32Exception or InvalidOperationException)
            {
                _logger.LogError(ex, "PowerShell could not be started from {Executable}.", executable);
                return new ExecutePowerShellScriptResponse { Success = false, ErrorMessage = $"PowerShell could not be started from '{executable}': {ex.Message}. Install PowerShell 7 (pwsh)." };
            }

            var stdoutTask = process.StandardOutput.ReadToEndAsync();
            var stderrTask = process.StandardError.ReadToEndAsync();
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            timeout.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            try
            {
                await process.WaitForExitAsync(timeout.Token);
            }
            catch (OperationCanceledException)
            {
                try
                {
                    process.Kill(entireProcessTree: true);
                }
                catch (InvalidOperationException)
                {
                }

                await process.WaitForExitAsync(CancellationToken.None);
                cancellationToken.ThrowIfCancellationRequested();
                _logger.LogWarning("Server-side script timed out after {Timeout} s.", timeoutSeconds);
                return new ExecutePowerShellScriptResponse { Success = false, ErrorMessage = $"Script timed out after {timeoutSeconds} s." };
            }

            var stdout = Truncate((await stdoutTask).Trim());
            var stderr = Truncate((await stderrTask).Trim());
            if (process.ExitCode == 0)
            {
                return new ExecutePowerShellScriptResponse { Success = true, SuccessMessage = stdout };
            }

            _logger.LogWarning("Server-side script failed with exit code {ExitCode}.", process.ExitCode);
            var error = stderr.Length > 0 ? $"{stderr}{Environment.NewLine}exit code {process.ExitCode}" : $"exit code {process.ExitCode}";
            return new ExecutePowerShellScriptResponse { Success = false, ErrorMessage = error };
        }
        finally
        {
            try
            {
                File.Delete(scriptPath);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Unable to delete temporary script {Path}.", scriptPath);
            }
        }
    }

    private static string ResolveExecutable()
    {
        // Process.Start searches PATH; PowerShell installed as a dotnet tool need not be on it.
        var name = OperatingSystem.IsWindows() ? "pwsh.exe" : "pwsh";
        var tool = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dotnet", "tools", name);
        return File.Exists(tool) ? tool : name;
    }

    private static string Truncate(string text) => text.Length <= MaxOutputLength ? text : text[..MaxOutputLength];
}

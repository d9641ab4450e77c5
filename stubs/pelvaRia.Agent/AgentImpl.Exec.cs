// Stand-in for the remote pelvaRia agent (the real one runs on Windows deployment targets). It is used on this Linux
// machine so that the server's deployment and health-check code has a gRPC agent to talk to. IIS is not rebuilt.
// This file: script steps (run with pwsh) and HTTP request steps.
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Grpc.Core;
using prireNo;

namespace pelvaRia.Agent;

public sealed partial class AgentImpl
{
    private const int MaxOutputChars = 64 * 1024;

    private static string Truncate(string text)
    {
        return text.Length <= MaxOutputChars ? text : text[..MaxOutputChars] + "\n…(truncated)";
    }

    // ---- PowerShell ----

    private static string ResolvePwsh()
    {
        // Process.Start searches PATH; PowerShell installed as a dotnet tool need not be on it.
        var tool = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".dotnet", "tools", "pwsh");
        return File.Exists(tool) ? tool : "pwsh";
    }

    public override async Task<ExecutePowerShellScriptResponse> ExecutePowerShellScript(ExecutePowerShellScriptRequest request, ServerCallContext context)
    {
        Authorize(request.Thumbprint);
        var timeout = request.TimeoutSeconds <= 0 ? 60 : request.TimeoutSeconds;
        var workingDirectory = DeploymentDirectory(request.DeploymentId);
        Directory.CreateDirectory(workingDirectory);
        var script = Path.Combine(Path.GetTempPath(), $"pelvaRia-{request.DeploymentId}-{Guid.NewGuid():N}.ps1");
        await File.WriteAllTextAsync(script, request.ScriptBody, new UTF8Encoding(false));

        try
        {
            var start = new ProcessStartInfo(ResolvePwsh())
            {
                WorkingDirectory = workingDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["NO_COLOR"] = "1";
            foreach (var argument in new[] { "-NoLogo", "-NoProfile", "-NonInteractive", "-File", script })
            {
                start.ArgumentList.Add(argument);
            }
            foreach (var (name, value) in request.SensitiveEnvVars)
            {
                start.Environment[name] = value;
            }

            using var process = Process.Start(start)!;
            var stdoutTask = process.StandardOutput.ReadToEndAsync();
            var stderrTask = process.StandardError.ReadToEndAsync();
            var timedOut = false;
            using (var cancel = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken))
            {
                cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                try
                {
                    await process.WaitForExitAsync(cancel.Token);
                }
                catch (OperationCanceledException)
                {
                    timedOut = true;
                    process.Kill(entireProcessTree: true);
                    await process.WaitForExitAsync();
                }
            }

            var stdout = await stdoutTask;
            var stderr = (await stderrTask).TrimEnd();
            Console.WriteLine($"Script: deployment {request.DeploymentId} finished, "
                + (timedOut ? $"timed out after {timeout} s" : $"exit code {process.ExitCode}"));
            if (timedOut)
            {
                return new ExecutePowerShellScriptResponse
                {
                    Success = false,
                    ErrorMessage = Truncate($"{stderr} timed out after {timeout} s".TrimStart()),
                };
            }
            if (process.ExitCode != 0)
            {
                return new ExecutePowerShellScriptResponse
                {
                    Success = false,
                    ErrorMessage = Truncate($"{stderr} exit code {process.ExitCode}".TrimStart()),
                };
            }
            return new ExecutePowerShellScriptResponse { Success = true, SuccessMessage = Truncate(stdout) };
        }
        finally
        {
            File.Delete(script);
        }
    }

    // ---- HTTP ----

    public override async Task<ExecuteHttpRequestResponse> ExecuteHttpRequest(ExecuteHttpRequestRequest request, ServerCallContext context)
    {
        Authorize(request.Thumbprint);
        static ExecuteHttpRequestResponse Fail(string message, long elapsed = 0) =>
            new() { Success = false, ErrorMessage = message, StatusCode = 0, ElapsedMilliseconds = elapsed };

        if (!Uri.TryCreate(request.Url, UriKind.Absolute, out var url) || (url.Scheme != "http" && url.Scheme != "https"))
        {
            return Fail($"url '{request.Url}' is not an absolute http(s) URL");
        }

        Dictionary<string, string> headers;
        List<int> expected;
        try
        {
            headers = string.IsNullOrWhiteSpace(request.HeadersJson) ? new() : JsonSerializer.Deserialize<Dictionary<string, string>>(request.HeadersJson)!;
            expected = request.ExpectedStatusCodes.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(int.Parse).ToList();
        }
        catch (Exception e) when (e is JsonException or FormatException)
        {
            return Fail(e.Message);
        }

        var method = string.IsNullOrWhiteSpace(request.Method) ? "GET" : request.Method.Trim().ToUpperInvariant();
        using var message = new HttpRequestMessage(new HttpMethod(method), url);
        if (request.Body.Length > 0)
        {
            message.Content = new StringContent(request.Body, Encoding.UTF8);
        }
        foreach (var (name, value) in headers)
        {
            if (!message.Headers.TryAddWithoutValidation(name, value) && message.Content != null)
            {
                message.Content.Headers.Remove(name);
                message.Content.Headers.TryAddWithoutValidation(name, value);
            }
        }
        switch (string.IsNullOrWhiteSpace(request.AuthType) ? "none" : request.AuthType.Trim().ToLowerInvariant())
        {
            case "none":
                break;
            case "basic":
                message.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes($"{request.AuthUsername}:{request.AuthSecret}")));
                break;
            case "bearer":
                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", request.AuthSecret);
                break;
            default:
                return Fail($"unsupported auth_type '{request.AuthType}' (expected None, Basic or Bearer)");
        }

        var timeout = request.TimeoutSeconds <= 0 ? 30 : request.TimeoutSeconds;
        using var client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = false }) { Timeout = Timeout.InfiniteTimeSpan };
        using var cancel = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken);
        cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
        var stopwatch = Stopwatch.StartNew();
        int status;
        string body;
        try
        {
            using var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
            status = (int)response.StatusCode;
            body = request.CaptureResponseBody ? await response.Content.ReadAsStringAsync(cancel.Token) : "";
        }
        catch (OperationCanceledException) when (!context.CancellationToken.IsCancellationRequested)
        {
            return Fail($"{method} {url} timed out after {timeout} s", stopwatch.ElapsedMilliseconds);
        }
        catch (HttpRequestException e)
        {
            return Fail($"{method} {url} failed: {e.Message}", stopwatch.ElapsedMilliseconds);
        }
        var elapsed = stopwatch.ElapsedMilliseconds;

        string? problem = null;
        if (expected.Count > 0 && !expected.Contains(status))
        {
            problem = $"status {status} is not in the expected status codes '{request.ExpectedStatusCodes}'";
        }
        else if (expected.Count == 0 && request.FailOnNonSuccess && (status < 200 || status > 299))
        {
            problem = $"status {status} is not a success status code";
        }

        var summary = new StringBuilder($"HTTP {status} in {elapsed} ms");
        if (request.LogRequestBody && request.Body.Length > 0)
        {
            summary.Append("\nRequest body:\n").Append(Truncate(request.Body));
        }
        if (request.CaptureResponseBody)
        {
            summary.Append('\n').Append(Truncate(body));
        }
        Console.WriteLine($"HTTP: {method} {url} -> {status} in {elapsed} ms");
        return problem == null
            ? new ExecuteHttpRequestResponse { Success = true, SuccessMessage = summary.ToString(), StatusCode = status, ElapsedMilliseconds = elapsed }
            : new ExecuteHttpRequestResponse { Success = false, ErrorMessage = $"{problem}; {summary}", StatusCode = status, ElapsedMilliseconds = elapsed };
    }
}

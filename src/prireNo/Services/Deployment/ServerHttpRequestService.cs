using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using prireNo.Models.Process;

namespace prireNo.Services.Deployment;

/// <summary>
/// Sends the HTTP request of an <c>http.request</c> action from the server itself through the "prireNoHttpStep" client.
/// </summary>
public class ServerHttpRequestService
{
    private const int MaxBodyLength = 64 * 1024;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<ServerHttpRequestService> _logger;

    public ServerHttpRequestService(IHttpClientFactory httpClientFactory, ILogger<ServerHttpRequestService> logger)
    {
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    /// <summary>
    /// Sends the request described by the (already substituted) action properties and judges its status code.
    /// Throws <see cref="OperationCanceledException"/> when <paramref name="cancellationToken"/> is cancelled.
    /// </summary>
    public async Task<ExecuteHttpRequestResponse> ExecuteAsync(ActionProperties properties, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(properties);
        var timeoutSeconds = Math.Clamp(properties.ActionHttpTimeoutSeconds <= 0 ? 30 : properties.ActionHttpTimeoutSeconds, 1, 3600);
        var method = string.IsNullOrWhiteSpace(properties.ActionHttpMethod) ? "GET" : properties.ActionHttpMethod.Trim().ToUpperInvariant();
        var requestBodyNote = properties.ActionHttpLogRequestBody && !string.IsNullOrEmpty(properties.ActionHttpBody)
            ? $"{Environment.NewLine}Request body:{Environment.NewLine}{Truncate(properties.ActionHttpBody)}"
            : "";
        var stopwatch = new Stopwatch();
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        try
        {
            var expected = ParseExpectedStatusCodes(properties.ActionHttpExpectedStatusCodes);
            using var request = new HttpRequestMessage(new HttpMethod(method), new Uri(properties.ActionHttpUrl ?? "", UriKind.Absolute));
            if (!string.IsNullOrEmpty(properties.ActionHttpBody))
            {
                request.Content = new StringContent(properties.ActionHttpBody, Encoding.UTF8);
            }

            foreach (var (name, value) in ParseHeaders(properties.ActionHttpHeaders))
            {
                if (!request.Headers.TryAddWithoutValidation(name, value))
                {
                    request.Content ??= new ByteArrayContent(Array.Empty<byte>());
                    request.Content.Headers.Remove(name);
                    request.Content.Headers.TryAddWithoutValidation(name, value);
                }
            }

            var authType = string.IsNullOrWhiteSpace(properties.ActionHttpAuthType) ? "None" : properties.ActionHttpAuthType.Trim();
            if (authType.Equals("Basic", StringComparison.OrdinalIgnoreCase))
            {
                var credentials = Encoding.UTF8.GetBytes($"{properties.ActionHttpAuthUsername}:{properties.ActionHttpAuthSecret}");
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(credentials));
            }
            else if (authType.Equals("Bearer", StringComparison.OrdinalIgnoreCase))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", properties.ActionHttpAuthSecret ?? "");
            }
            else if (!authType.Equals("None", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($"Unsupported HTTP auth type '{authType}' (use None, Basic or Bearer).");
            }

            var client = _httpClientFactory.CreateClient("prireNoHttpStep");
            client.Timeout = Timeout.InfiniteTimeSpan;
            timeout.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            _logger.LogInformation("Server-side HTTP step: {Method} {Host}, timeout {Timeout} s.", method, request.RequestUri?.Host, timeoutSeconds);
            stopwatch.Start();
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, timeout.Token);
            stopwatch.Stop();
            var code = (int)response.StatusCode;
            var message = $"HTTP {code} in {stopwatch.ElapsedMilliseconds} ms";
            if (properties.ActionHttpCaptureResponseBody)
            {
                using var reader = new StreamReader(await response.Content.ReadAsStreamAsync(timeout.Token));
                var buffer = new char[MaxBodyLength];
                var read = await reader.ReadBlockAsync(buffer.AsMemory(), timeout.Token);
                message += $"{Environment.NewLine}{new string(buffer, 0, read)}";
            }

            var success = expected.Count > 0
                ? expected.Contains(code)
                : !properties.ActionHttpFailOnNonSuccess || (code >= 200 && code <= 299);
            return new ExecuteHttpRequestResponse
            {
                Success = success,
                StatusCode = code,
                ElapsedMilliseconds = stopwatch.ElapsedMilliseconds,
                SuccessMessage = success ? message + requestBodyNote : "",
                ErrorMessage = success ? "" : $"Unexpected status: {message}{requestBodyNote}"
            };
        }
        catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
        {
            var error = ex is OperationCanceledException ? $"HTTP request timed out after {timeoutSeconds} s." : ex.Message;
            _logger.LogWarning("Server-side HTTP step failed: {Error}", error);
            return new ExecuteHttpRequestResponse
            {
                Success = false,
                StatusCode = 0,
                ElapsedMilliseconds = stopwatch.ElapsedMilliseconds,
                ErrorMessage = error + requestBodyNote
            };
        }
    }

    private static List<int> ParseExpectedStatusCodes(string? text) =>
        (text ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(int.Parse).ToList();

    private static Dictionary<string, string> ParseHeaders(string? json) =>
        string.IsNullOrWhiteSpace(json) ? new() : JsonSerializer.Deserialize<Dictionary<string, string>>(json)!;

    private static string Truncate(string text) => text.Length <= MaxBodyLength ? text : text[..MaxBodyLength];
}

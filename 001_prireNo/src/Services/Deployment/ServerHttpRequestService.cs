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
                ? expected.Any(x => code >= x.Min && code <= x.Max)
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

    private static List<(int Min, int Max)> ParseExpectedStatusCodes(string? text)
    {
        var result = new List<(int Min, int Max)>();
        foreach (var token in (text ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var parts = token.Split('-', StringSplitOptions.TrimEntries);
            if (parts.Length == 2 && int.TryParse(parts[0], out var min) && int.TryParse(parts[1], out var max) && min <= max)
            {
                result.Add((min, max));
            }
            else if (token.Length == 3 && char.IsDigit(token[0]) && token[1..].Equals("xx", StringComparison.OrdinalIgnoreCase))
            {
                result.Add(((token[0] - '0') * 100, (token[0] - '0') * 100 + 99));
            }
            else if (int.TryParse(token, out var single))
            {
                result.Add((single, single));
            }
            else
            {
                throw new FormatException($"Invalid expected status code '{token}' (use codes, ranges like 200-299, or wildcards like 2xx).");
            }
        }

        return result;
    }

    private static List<(string Name, string Value)> ParseHeaders(string? json)
    {
        var result = new List<(string Name, string Value)>();
        if (string.IsNullOrWhiteSpace(json))
        {
            return result;
        }

        using var document = JsonDocument.Parse(json);
        if (document.RootElement.ValueKind == JsonValueKind.Object)
        {
            foreach (var property in document.RootElement.EnumerateObject())
            {
                result.Add((property.Name, ValueText(property.Value)));
            }
        }
        else if (document.RootElement.ValueKind == JsonValueKind.Array)
        {
            foreach (var item in document.RootElement.EnumerateArray())
            {
                var fields = item.EnumerateObject().ToDictionary(x => x.Name, x => x.Value, StringComparer.OrdinalIgnoreCase);
                if (fields.TryGetValue("name", out var name) && !string.IsNullOrWhiteSpace(name.GetString()))
                {
                    result.Add((name.GetString()!, fields.TryGetValue("value", out var value) ? ValueText(value) : ""));
                }
            }
        }
        else
        {
            throw new FormatException("HTTP headers must be a JSON object {name: value} or an array of {name, value}.");
        }

        return result;
    }

    private static string ValueText(JsonElement value) => value.ValueKind == JsonValueKind.String ? value.GetString() ?? "" : value.ValueKind == JsonValueKind.Null ? "" : value.GetRawText();

    private static string Truncate(string text) => text.Length <= MaxBodyLength ? text : text[..MaxBodyLength];
}

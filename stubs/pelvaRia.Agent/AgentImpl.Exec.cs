// Stand-in for the remote pelvaRia agent (the real one runs on Windows deployment targets). It is used on this Linux
// machine so that the server's deployment and health-check code has a gRPC agent to talk to. IIS is not rebuilt.
// This file: script steps and HTTP request steps, run by the server's own runners (linked from src/prireNo).
using Grpc.Core;
using prireNo;
using prireNo.Models.Process;

namespace pelvaRia.Agent;

public sealed partial class AgentImpl
{
    public override Task<ExecutePowerShellScriptResponse> ExecutePowerShellScript(ExecutePowerShellScriptRequest request, ServerCallContext context)
    {
        Authorize(request.Thumbprint);
        return powerShell.RunAsync(request.ScriptBody, request.SensitiveEnvVars, request.TimeoutSeconds, context.CancellationToken);
    }

    public override Task<ExecuteHttpRequestResponse> ExecuteHttpRequest(ExecuteHttpRequestRequest request, ServerCallContext context)
    {
        Authorize(request.Thumbprint);
        return http.ExecuteAsync(new ActionProperties
        {
            ActionHttpUrl = request.Url,
            ActionHttpMethod = request.Method,
            ActionHttpHeaders = request.HeadersJson,
            ActionHttpBody = request.Body,
            ActionHttpAuthType = request.AuthType,
            ActionHttpAuthUsername = request.AuthUsername,
            ActionHttpAuthSecret = request.AuthSecret,
            ActionHttpTimeoutSeconds = request.TimeoutSeconds,
            ActionHttpExpectedStatusCodes = request.ExpectedStatusCodes,
            ActionHttpFailOnNonSuccess = request.FailOnNonSuccess,
            ActionHttpCaptureResponseBody = request.CaptureResponseBody,
            ActionHttpLogRequestBody = request.LogRequestBody,
        }, context.CancellationToken);
    }
}

using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;
using prireNo.Data.Models.Logs;
using prireNo.DataProtection;
using prireNo.Interfaces;
using prireNo.Models;
using prireNo.Models.CertificateLibrary;
using prireNo.Models.Process;
using prireNo.Models.Release;
using prireNo.Models.Settings;
using prireNo.Models.Variables;
using prireNo.Services.Email;
using prireNo.Services.TaskCancellation;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Services.Deployment;

/// <summary>
/// Runs a queued Deploy task: the release's process snapshot, step by step, against the deployment's environment
/// and the targets whose roles match, and records the outcome on the task, its deployment history and its task log.
/// </summary>
public class DeploymentService : IDeploymentService
{
    private static readonly TimeSpan ApprovalPollInterval = TimeSpan.FromSeconds(2);

    private readonly ILogger<DeploymentService> _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly IAgentService _agentService;
    private readonly ITaskLoggingService _taskLoggingService;
    private readonly ITaskCancellationService _cancellation;
    private readonly ITemplateVariableService _templates;
    private readonly ServerPowerShellRunner _powerShell;
    private readonly ServerHttpRequestService _http;
    private readonly IConfiguration _configuration;

    public DeploymentService(ILogger<DeploymentService> logger, IServiceProvider serviceProvider, IAgentService agentService,
        ITaskLoggingService taskLoggingService, ITaskCancellationService cancellation, ITemplateVariableService templates,
        ServerPowerShellRunner powerShell, ServerHttpRequestService http, IConfiguration configuration)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
        _agentService = agentService;
        _taskLoggingService = taskLoggingService;
        _cancellation = cancellation;
        _templates = templates;
        _powerShell = powerShell;
        _http = http;
        _configuration = configuration;
    }

    /// <summary>What one run carries from step to step.</summary>
    private sealed class Run
    {
        public int TaskId;
        public Data.Models.Deployment Deployment;
        public List<Target> Targets;
        public ReleasePackages Packages;
        public TemplateVariableContext Context;
        public TaskLogEntry Log;
        public TaskLogEntry StepLog;
        public Lazy<string> MasterKey;
        public bool EndedByController;
    }

    public async Task TryExecuteDeployment(int deploymentTaskId, CancellationToken cancellationToken = default)
    {
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(_cancellation.Register(deploymentTaskId), cancellationToken);
        var token = linked.Token;
        var run = new Run { TaskId = deploymentTaskId };
        try
        {
            using var scope = _serviceProvider.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<pelvariaContext>();
            var task = await context.Tasks.FirstOrDefaultAsync(t => t.Id == deploymentTaskId, token);
            if (task == null || task.State != "Queued") return;
            // a queued deployment writes its task, then its deployment, then its history: it waits until all are there
            var history = await context.DeploymentHistories.FirstOrDefaultAsync(h => h.TaskId == deploymentTaskId, token);
            if (history == null) return;

            task.State = "InProgress";
            task.Started = DateTimeOffset.UtcNow;
            history.TaskState = "InProgress";
            await context.SaveChangesAsync(CancellationToken.None);

            run.Log = new TaskLogEntry
            {
                Id = deploymentTaskId.ToString(),
                Title = task.Description,
                Started = DateTimeOffset.UtcNow,
                Status = "InProgress",
                TaskLogEntryChildren = new List<TaskLogEntry>(),
                TaskLogEntryElements = new List<TaskLogEntryElement>()
            };
            await _taskLoggingService.TryAddTaskLogEntry(run.Log);

            run.Deployment = await context.Deployments
                .Include(d => d.Release).Include(d => d.Environment).Include(d => d.Project)
                .FirstOrDefaultAsync(d => d.TaskId == deploymentTaskId, token)
                ?? throw new InvalidOperationException($"No deployment refers to task {deploymentTaskId}.");
            var release = run.Deployment.Release;
            var process = JsonSerializer.Deserialize<ProjectProcess>(release.ProcessSnapshotJson ?? "{}");
            if (process?.Steps == null || process.Steps.Count == 0)
                throw new InvalidOperationException($"Release {release.Version} has no process steps to run.");
            run.Packages = JsonSerializer.Deserialize<ReleasePackages>(string.IsNullOrEmpty(release.Json) ? "{}" : release.Json) ?? new ReleasePackages();
            run.Targets = await context.Targets.AsNoTracking().Where(t => !t.Disabled).ToListAsync(token);
            run.MasterKey = new Lazy<string>(() => DataProtectionUtility.DecryptMasterKeyViaDPAPI(_configuration.GetValue("MasterKey", "") ?? ""));
            run.Context = BuildContext(run, task);

            token.ThrowIfCancellationRequested();
            _cancellation.MarkStepsStarted(deploymentTaskId);

            var succeeded = true;
            foreach (var step in process.Steps)
            {
                if (!succeeded && !string.Equals(step.RunCondition, "Always", StringComparison.OrdinalIgnoreCase)) continue;

                run.Context.StepName = step.Name ?? "";
                run.Context.StepId = step.Id ?? "";
                run.StepLog = AddChild(run.Log, $"{deploymentTaskId}-step-{step.Id}", step.Name);
                var stepSucceeded = await RunStepAsync(run, step, context, token);
                run.StepLog.Status = stepSucceeded ? "Success" : "Failed";
                run.StepLog.Ended = DateTimeOffset.UtcNow;
                if (run.EndedByController) return;

                succeeded &= stepSucceeded;
                run.Context.PreviousStepSucceeded = stepSucceeded;
                await _taskLoggingService.TryAddTaskLogEntry(run.Log);
            }

            run.Log.Status = succeeded ? "Success" : "Failed";
            run.Log.Ended = DateTimeOffset.UtcNow;
            await FinishAsync(deploymentTaskId, succeeded ? "Success" : "Failed", succeeded ? null : "One or more deployment steps failed.");
        }
        catch (OperationCanceledException) when (!_cancellation.HaveStepsStarted(deploymentTaskId) && !cancellationToken.IsCancellationRequested)
        {
            if (run.Log != null)
            {
                run.Log.Status = "Cancelled";
                run.Log.Ended = DateTimeOffset.UtcNow;
            }
            await FinishAsync(deploymentTaskId, "Cancelled", null);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Deployment task {TaskId} failed", deploymentTaskId);
            if (run.Log != null)
            {
                run.Log.Status = "Failed";
                run.Log.Ended = DateTimeOffset.UtcNow;
                AddElement(run.Log, "Error", $"Deployment failed: {ex.Message}");
            }
            await FinishAsync(deploymentTaskId, "Failed", ex.Message);
        }
        finally
        {
            if (run.Log != null && !run.EndedByController)
            {
                try
                {
                    await _taskLoggingService.TryAddTaskLogEntry(run.Log);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to write the task log of deployment task {TaskId}", deploymentTaskId);
                }
            }
            _cancellation.Unregister(deploymentTaskId);
            _logger.LogInformation("Finished processing deployment task with id: {TaskId}", deploymentTaskId);
        }
    }

    private TemplateVariableContext BuildContext(Run run, Data.Models.Task task)
    {
        var deployment = run.Deployment;
        var context = new TemplateVariableContext
        {
            ProjectId = deployment.ProjectId,
            ProjectName = deployment.Project.Name,
            ProjectDescription = deployment.Project.Description,
            ReleaseVersion = deployment.Release.Version,
            ReleaseNotes = deployment.Release.ReleaseNotes,
            ReleaseCreated = deployment.Release.Created,
            ReleaseCreatedBy = deployment.Release.CreatedBy ?? "",
            ReleasePackages = run.Packages.SelectedPackages ?? new List<SelectedPackage>(),
            EnvironmentId = deployment.EnvironmentId,
            EnvironmentName = deployment.Environment.Name,
            EnvironmentDescription = deployment.Environment.Description,
            DeploymentId = deployment.Id,
            DeploymentCreated = deployment.Created,
            DeploymentCreatedBy = deployment.CreatedBy ?? "",
            TaskId = task.Id,
            TaskName = task.Name,
            TaskState = task.State,
            TaskStarted = task.Started,
            PreviousStepSucceeded = true
        };

        var snapshot = string.IsNullOrEmpty(deployment.Release.VariableSnapshotJson)
            ? null
            : JsonSerializer.Deserialize<ProjectVariables>(deployment.Release.VariableSnapshotJson);
        foreach (var variable in snapshot?.Variables ?? new List<VariableModel>())
        {
            var values = variable.Values ?? new List<VariableValueModel>();
            var value = values.FirstOrDefault(v => v.Scope?.Environment?.Contains(deployment.EnvironmentId) == true)
                ?? values.FirstOrDefault(v => v.Scope?.Environment == null || v.Scope.Environment.Count == 0);
            if (string.IsNullOrWhiteSpace(variable.Name) || value == null) continue;

            context.ProjectVariables[variable.Name] = value.IsSensitive && !string.IsNullOrEmpty(value.Value)
                ? Decrypt(run, value.Value)
                : value.Value ?? "";
            if (value.IsSensitive) context.SensitiveVariableNames.Add(variable.Name);
        }
        return context;
    }

    private async Task<bool> RunStepAsync(Run run, Step step, pelvariaContext context, CancellationToken token)
    {
        var environmentId = run.Deployment.EnvironmentId;
        var succeeded = true;
        foreach (var action in step.StepActions ?? new List<StepAction>())
        {
            if (action.IsDisabled
                || (action.Environments?.Count > 0 && !action.Environments.Any(e => e.Id == environmentId))
                || action.ExcludedEnvironments?.Any(e => e.Id == environmentId) == true)
            {
                AddElement(run.StepLog, "Info", $"Action '{action.Name}' skipped.");
                continue;
            }

            var properties = action.Properties ?? new ActionProperties();
            bool actionSucceeded;
            switch (action.ActionType)
            {
                case "ManualIntervention":
                    actionSucceeded = await AwaitManualInterventionAsync(run, step, properties, context, token);
                    break;
                case "Email":
                    actionSucceeded = await SendEmailAsync(run, action, properties, context);
                    break;
                case "Script" or "http.request" when string.Equals(properties.ActionExecutionLocation, "Server", StringComparison.OrdinalIgnoreCase):
                    actionSucceeded = await RunOnServerAsync(run, action, properties, token);
                    break;
                case "IIS" or "Script" or "http.request":
                    actionSucceeded = await RunOnTargetsAsync(run, step, action, properties, context, token);
                    break;
                default:
                    AddElement(run.StepLog, "Error", $"Action '{action.Name}' has an unknown action type '{action.ActionType}'.");
                    actionSucceeded = false;
                    break;
            }

            if (run.EndedByController) return false;
            if (!actionSucceeded)
            {
                succeeded = false;
                break;
            }
        }
        return succeeded;
    }

    private async Task<bool> RunOnServerAsync(Run run, StepAction action, ActionProperties properties, CancellationToken token)
    {
        if (action.ActionType == "Script")
        {
            var (script, variables) = _templates.SubstituteVariablesForScript(properties.ActionScriptScriptBody ?? "", run.Context);
            var response = await _powerShell.RunAsync(script, variables, properties.ActionScriptTimeoutSeconds, token);
            return Record(run.StepLog, response.Success, response.ErrorMessage, response.SuccessMessage);
        }

        var httpResponse = await _http.ExecuteAsync(ResolveHttpProperties(run, properties), token);
        return Record(run.StepLog, httpResponse.Success, httpResponse.ErrorMessage,
            $"Status code {httpResponse.StatusCode} after {httpResponse.ElapsedMilliseconds} ms", httpResponse.SuccessMessage);
    }

    private async Task<bool> RunOnTargetsAsync(Run run, Step step, StepAction action, ActionProperties properties, pelvariaContext context, CancellationToken token)
    {
        var roles = (step.TargetRoles ?? new List<TargetRole>()).Select(r => r.Name).ToList();
        var environmentId = run.Deployment.EnvironmentId.ToString();
        var targets = run.Targets
            .Where(t => t.Environments.Split('|').Contains(environmentId)
                && t.Roles.Split('|').Any(r => roles.Contains(r, StringComparer.OrdinalIgnoreCase)))
            .ToList();
        if (targets.Count == 0)
        {
            AddElement(run.StepLog, "Error", $"No enabled target in environment '{run.Deployment.Environment.Name}' has the roles {string.Join(", ", roles)}.");
            return false;
        }

        Func<Target, TaskLogEntry, Task<bool>> perTarget;
        if (action.ActionType == "IIS")
        {
            var deploy = await PrepareIisAsync(run, step, action, properties, context);
            if (deploy == null) return false;
            perTarget = deploy;
        }
        else if (action.ActionType == "Script")
        {
            var (script, variables) = _templates.SubstituteVariablesForScript(properties.ActionScriptScriptBody ?? "", run.Context);
            perTarget = async (target, log) =>
            {
                var response = await _agentService.ExecutePowerShellScript(target.Hostname, target.Port, target.Thumbprint, script, variables,
                    run.Deployment.Id, run.Context.ReleaseVersion, run.Context.ProjectName, properties.ActionScriptTimeoutSeconds);
                return Record(log, response.Success, response.ErrorMessage, response.SuccessMessage);
            };
        }
        else
        {
            var resolved = ResolveHttpProperties(run, properties);
            perTarget = async (target, log) =>
            {
                var response = await _agentService.ExecuteHttpRequest(target.Hostname, target.Port, target.Thumbprint, resolved,
                    run.Deployment.Id, run.Context.ReleaseVersion, run.Context.ProjectName);
                return Record(log, response.Success, response.ErrorMessage,
                    $"Status code {response.StatusCode} after {response.ElapsedMilliseconds} ms", response.SuccessMessage);
            };
        }

        var batchSize = properties.ActionTargetBatchSize > 0 ? properties.ActionTargetBatchSize : targets.Count;
        foreach (var batch in targets.Chunk(batchSize))
        {
            token.ThrowIfCancellationRequested();
            var logs = batch.Select(t => AddChild(run.StepLog, $"{run.TaskId}-{action.Id}-target-{t.Id}", $"{action.Name} on {t.Name}")).ToList();
            var results = await Task.WhenAll(batch.Select(async (target, i) =>
            {
                bool ok;
                try
                {
                    ok = await perTarget(target, logs[i]);
                }
                catch (Exception ex)
                {
                    AddElement(logs[i], "Error", ex.Message);
                    ok = false;
                }
                logs[i].Status = ok ? "Success" : "Failed";
                logs[i].Ended = DateTimeOffset.UtcNow;
                return ok;
            }));
            if (results.Any(ok => !ok)) return false;
        }
        return true;
    }

    /// <summary>
    /// Resolves the pinned package and the step's certificates of an IIS action, and returns what deploys it to one target:
    /// upload, extract, substitute variables, configuration transforms, certificates, IIS properties.
    /// </summary>
    private async Task<Func<Target, TaskLogEntry, Task<bool>>?> PrepareIisAsync(Run run, Step step, StepAction action, ActionProperties properties, pelvariaContext context)
    {
        var selected = run.Packages.SelectedPackages?.FirstOrDefault(p => p.ActionId == action.Id);
        var package = selected == null ? null : await context.Packages.AsNoTracking()
            .FirstOrDefaultAsync(p => p.PackageIdentification == selected.PackageIdentifier && p.Version == selected.PackageVersion);
        if (package == null)
        {
            AddElement(run.StepLog, "Error", $"Action '{action.Name}' has no package pinned in this release.");
            return null;
        }

        var unsafeLine = DeploymentPathValidator.FindUnsafeSubstituteFilesLine(properties.ActionPackageSubstituteVariablesInFiles);
        var unsafeTransformLine = DeploymentPathValidator.FindUnsafeAdditionalTransformLine(properties.ActionPackageAdditionalTransforms);
        if (unsafeLine != null || unsafeTransformLine != null)
        {
            AddElement(run.StepLog, "Error", unsafeLine != null
                ? $"Line {unsafeLine} of the files to substitute variables in is not a safe relative path."
                : $"Line {unsafeTransformLine} of the additional transforms is not a safe relative path.");
            return null;
        }

        var certificates = new List<(string Name, byte[] Data, string Password, string Format)>();
        foreach (var selectedCertificate in run.Packages.SelectedCertificates?.Where(c => c.UsedByStepId == step.Id) ?? Enumerable.Empty<SelectedCertificate>())
        {
            var certificate = await context.Certificates.AsNoTracking().FirstAsync(c => c.Id == selectedCertificate.CertificateId);
            var payload = JsonSerializer.Deserialize<CertificatePayload>(certificate.Json)!;
            certificates.Add((certificate.Name, Convert.FromBase64String(Decrypt(run, payload.EncryptedCertificate)),
                payload.EncryptedPassword == null ? null : Decrypt(run, payload.EncryptedPassword), payload.Metadata.DataFormat));
        }

        var packagePath = Path.Combine(AppContext.BaseDirectory, "Repository",
            $"{package.PackageIdentification}.{package.Version}{Path.GetExtension(package.FileName)}");
        var deployment = run.Deployment;
        var version = run.Context.ReleaseVersion;
        var projectName = run.Context.ProjectName;

        return async (target, log) =>
        {
            var upload = await _agentService.UploadPackage(target.Hostname, target.Port, target.Thumbprint, package.FileName, packagePath, deployment.Id, version, projectName);
            if (!Record(log, upload.Success, upload.ErrorMessage, $"Package {package.FileName} uploaded.")) return false;

            var extract = await _agentService.ExtractPackage(target.Hostname, target.Port, target.Thumbprint, package, deployment.Id, version, projectName);
            if (!Record(log, extract.Success, extract.ErrorMessage, $"Files extracted: {extract.FilesExtracted}")) return false;

            if (!string.IsNullOrWhiteSpace(properties.ActionPackageSubstituteVariablesInFiles))
            {
                var substitute = await _agentService.SubstituteVariables(target.Hostname, target.Port, target.Thumbprint,
                    deployment.Release.VariableSnapshotJson ?? "{}", package, step, run.MasterKey.Value, deployment.Environment, deployment.Id, version, projectName);
                if (!Record(log, substitute.Success, substitute.ErrorMessage, $"Files with variables substituted: {substitute.FilesProcessed}")) return false;
            }

            if (properties.ActionPackageAutomaticallyRunConfigurationTransformationFiles || !string.IsNullOrWhiteSpace(properties.ActionPackageAdditionalTransforms))
            {
                var transform = await _agentService.TransformConfigurationFiles(target.Hostname, target.Port, target.Thumbprint, deployment.Environment.Name,
                    properties.ActionPackageAutomaticallyRunConfigurationTransformationFiles, properties.ActionPackageAdditionalTransforms ?? "", package, deployment.Id, version, projectName);
                if (!Record(log, transform.Success, transform.ErrorMessage, $"Files transformed: {transform.FilesTransformed}", transform.Details)) return false;
            }

            foreach (var certificate in certificates)
            {
                var install = await _agentService.InstallCertificate(target.Hostname, target.Port, target.Thumbprint, certificate.Data, certificate.Password,
                    certificate.Format, deployment.Id, version, projectName);
                if (!Record(log, install.Success, install.ErrorMessage, $"Certificate '{certificate.Name}' installed: {install.InstalledThumbprint}")) return false;
            }

            var iis = await _agentService.SetIISProperties(target.Hostname, target.Port, target.Thumbprint, package, properties, deployment.Id, version, projectName,
                properties.ActionIisTimeoutSeconds);
            return Record(log, iis.Success, iis.ErrorMessage, iis.SuccessMessage);
        };
    }

    private async Task<bool> AwaitManualInterventionAsync(Run run, Step step, ActionProperties properties, pelvariaContext context, CancellationToken token)
    {
        var task = await context.Tasks.FirstAsync(t => t.Id == run.TaskId, token);
        var history = await context.DeploymentHistories.FirstOrDefaultAsync(h => h.TaskId == run.TaskId, token);
        context.ManualInterventions.Add(new ManualIntervention
        {
            TaskId = run.TaskId,
            ProjectId = run.Deployment.ProjectId,
            StepName = step.Name,
            State = "Pending",
            CreatedOn = DateTimeOffset.UtcNow
        });
        task.State = "AwaitingManualApproval";
        if (history != null) history.TaskState = "AwaitingManualApproval";
        await context.SaveChangesAsync(token);

        AddElement(run.StepLog, "Info", string.IsNullOrWhiteSpace(properties.ActionManualInterventionInstructions)
            ? "Waiting for manual approval."
            : properties.ActionManualInterventionInstructions);
        await _taskLoggingService.TryAddTaskLogEntry(run.Log);

        string state;
        do
        {
            await Task.Delay(ApprovalPollInterval, token);
            using var scope = _serviceProvider.CreateScope();
            state = await scope.ServiceProvider.GetRequiredService<pelvariaContext>().Tasks.AsNoTracking()
                .Where(t => t.Id == run.TaskId).Select(t => t.State).FirstAsync(token);
        }
        while (state == "AwaitingManualApproval");

        if (state != "Approved")
        {
            // The reject or cancel request has already finished the task and its history: close the log it left open.
            run.EndedByController = true;
            var stored = (await _taskLoggingService.TryGetTaskLog(run.TaskId)).FirstOrDefault();
            if (stored != null)
            {
                stored.Status = state == "Cancelled" ? "Cancelled" : "Failed";
                stored.Ended = DateTimeOffset.UtcNow;
                var stepLog = stored.TaskLogEntryChildren?.FirstOrDefault(c => c.Id == run.StepLog.Id);
                if (stepLog != null)
                {
                    stepLog.Status = "Failed";
                    stepLog.Ended = stored.Ended;
                }
                await _taskLoggingService.TryAddTaskLogEntry(stored);
            }
            return false;
        }

        await context.Entry(task).ReloadAsync(token);
        task.State = "InProgress";
        if (history != null)
        {
            await context.Entry(history).ReloadAsync(token);
            history.TaskState = "InProgress";
        }
        await context.SaveChangesAsync(token);

        // The approval appended its own entry to the stored log: continue from that copy.
        run.Log = (await _taskLoggingService.TryGetTaskLog(run.TaskId)).FirstOrDefault() ?? run.Log;
        run.StepLog = run.Log.TaskLogEntryChildren.First(c => c.Id == run.StepLog.Id);
        return true;
    }

    private async Task<bool> SendEmailAsync(Run run, StepAction action, ActionProperties properties, pelvariaContext context)
    {
        var row = await context.Configurations.AsNoTracking().FirstOrDefaultAsync(c => c.Item == "smtp");
        var settings = row == null ? null : JsonSerializer.Deserialize<SmtpSettings>(row.Json, new JsonSerializerOptions(JsonSerializerDefaults.Web));
        if (settings == null)
        {
            AddElement(run.StepLog, "Error", $"Action '{action.Name}': SMTP is not configured.");
            return false;
        }
        if (!string.IsNullOrEmpty(settings.Password)) settings.Password = Decrypt(run, settings.Password);
        if (!string.IsNullOrEmpty(settings.OAuthClientSecret)) settings.OAuthClientSecret = Decrypt(run, settings.OAuthClientSecret);

        var email = new EmailService(Microsoft.Extensions.Options.Options.Create(settings), _serviceProvider.GetRequiredService<ILogger<EmailService>>());
        try
        {
            await email.SendEmailAsync(properties.ActionEmailRecipient ?? "", properties.ActionEmailCc,
                _templates.SubstituteVariables(properties.ActionEmailSubject ?? "", run.Context),
                _templates.SubstituteVariables(properties.ActionEmailBody ?? "", run.Context), properties.ActionEmailPriority);
        }
        catch (Exception ex)
        {
            AddElement(run.StepLog, "Error", $"Action '{action.Name}': {ex.Message}");
            return false;
        }
        AddElement(run.StepLog, "Info", $"E-mail sent to {properties.ActionEmailRecipient}.");
        return true;
    }

    private ActionProperties ResolveHttpProperties(Run run, ActionProperties properties)
    {
        var resolved = properties.Clone();
        string Substitute(string? value) => value == null ? null : _templates.SubstituteVariables(value, run.Context);
        resolved.ActionHttpUrl = Substitute(resolved.ActionHttpUrl);
        resolved.ActionHttpMethod = Substitute(resolved.ActionHttpMethod);
        resolved.ActionHttpHeaders = Substitute(resolved.ActionHttpHeaders);
        resolved.ActionHttpBody = Substitute(resolved.ActionHttpBody);
        resolved.ActionHttpAuthUsername = Substitute(resolved.ActionHttpAuthUsername);
        resolved.ActionHttpAuthSecret = Substitute(resolved.ActionHttpAuthSecret);
        resolved.ActionHttpExpectedStatusCodes = Substitute(resolved.ActionHttpExpectedStatusCodes);
        return resolved;
    }

    /// <summary>Ends the task, and mirrors the state to its deployment history, unless a request has already ended it.</summary>
    private async Task FinishAsync(int taskId, string state, string? errorDetails)
    {
        using var scope = _serviceProvider.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<pelvariaContext>();
        var task = await context.Tasks.FirstOrDefaultAsync(t => t.Id == taskId);
        if (task == null || task.State is "Success" or "Failed" or "Cancelled") return;

        task.State = state;
        task.Completed = DateTimeOffset.UtcNow;
        task.DurationInSeconds = Convert.ToInt32(task.Completed.Value.Subtract(task.Started ?? task.Completed.Value).TotalSeconds);
        task.ErrorDetails = errorDetails;
        var history = await context.DeploymentHistories.FirstOrDefaultAsync(h => h.TaskId == taskId);
        if (history != null)
        {
            history.TaskState = state;
            history.CompletedOn = task.Completed;
        }
        await context.SaveChangesAsync();
    }

    private static string Decrypt(Run run, string encryptedWithIv)
        => Controllers.SettingsController.DecryptField(new EncryptionService(Convert.FromBase64String(run.MasterKey.Value)), encryptedWithIv);

    private static bool Record(TaskLogEntry log, bool success, string errorMessage, params string[] messages)
    {
        if (!success)
        {
            AddElement(log, "Error", errorMessage);
            return false;
        }
        foreach (var message in messages.Where(m => !string.IsNullOrWhiteSpace(m)))
        {
            AddElement(log, "Info", message);
        }
        return true;
    }

    private static TaskLogEntry AddChild(TaskLogEntry parent, string id, string title)
    {
        var child = new TaskLogEntry
        {
            Id = id,
            Title = title,
            Started = DateTimeOffset.UtcNow,
            Status = "InProgress",
            TaskLogEntryChildren = new List<TaskLogEntry>(),
            TaskLogEntryElements = new List<TaskLogEntryElement>()
        };
        lock (parent)
        {
            (parent.TaskLogEntryChildren ??= new List<TaskLogEntry>()).Add(child);
        }
        return child;
    }

    private static void AddElement(TaskLogEntry entry, string severity, string details)
    {
        lock (entry)
        {
            (entry.TaskLogEntryElements ??= new List<TaskLogEntryElement>()).Add(new TaskLogEntryElement
            {
                Id = Guid.NewGuid().ToString(),
                OccurredAt = DateTimeOffset.UtcNow,
                Severity = severity,
                Details = details
            });
        }
    }
}

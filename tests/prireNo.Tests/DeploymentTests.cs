using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using prireNo.DataProtection;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

/// <summary>
/// Releases, deployments (the licence gate, then the Worker running rows put in as a queued deployment would leave them),
/// manual interventions, tasks, task logs, history and the dashboard.
/// </summary>
public class DeploymentTests : IDisposable
{
    private readonly ServerHost server = new("prireno_tests_i10_deploy");
    private readonly HttpClient client;
    private readonly string masterKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
    private readonly int projectId, devId, prodId;
    private AgentProcess agent;

    public DeploymentTests()
    {
        client = server.CreateAdminClientAsync().GetAwaiter().GetResult();
        var configuration = server.Services.GetRequiredService<IConfiguration>();
        configuration["MasterKey"] = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(masterKey), null, DataProtectionScope.LocalMachine));
        configuration["HttpStep:AllowInternalTargets"] = "true";

        using var context = server.Database.CreateContext();
        var dev = new Data.Models.Environment { Name = "Dev", Json = "{}", Created = DateTimeOffset.UtcNow };
        var prod = new Data.Models.Environment { Name = "Prod", Json = "{}", Created = DateTimeOffset.UtcNow };
        context.AddRange(dev, prod);
        context.SaveChanges();
        var project = new Project
        {
            Name = "Shop", Created = DateTimeOffset.UtcNow, ProjectGroup = new ProjectGroup { Name = "Web" },
            Progression = new Progression { Name = "Default", CreatedOn = DateTimeOffset.UtcNow, Json = $"[{{\"Name\":\"Dev\",\"SortOrder\":1,\"EnvironmentIds\":[{dev.Id}]}}]" }
        };
        context.Projects.Add(project);
        context.SaveChanges();
        var iv = new EncryptionService(Convert.FromBase64String(masterKey)).GenerateIV();
        var secret = new EncryptionService(Convert.FromBase64String(masterKey)).Encrypt("s3cret", iv) + "|" + iv;
        context.Variables.Add(new Variable
        {
            SetType = "Project", OwnedBy = project.Id,
            Json = $"{{\"Variables\":[{{\"Name\":\"Greeting\",\"Values\":[{{\"Value\":\"Hello\"}}]}},{{\"Name\":\"DbPassword\",\"Values\":[{{\"Value\":\"{secret}\",\"IsSensitive\":true}}]}}]}}"
        });
        context.SaveChanges();
        (projectId, devId, prodId) = (project.Id, dev.Id, prod.Id);
    }

    public void Dispose()
    {
        agent?.Dispose();
        server.Dispose();
    }

    [Fact]
    public async Task ReleaseDeploysPackageScriptAndHttpStepsToTheStandInAgent()
    {
        agent = new AgentProcess();
        var (agentPort, agentThumbprint) = (agent.Port, agent.Thumbprint);
        using var hook = new HttpListener();
        var hookPort = ServerProcess.FreePort();
        hook.Prefixes.Add($"http://127.0.0.1:{hookPort}/");
        hook.Start();
        var hookBody = Task.Run(async () =>
        {
            var request = await hook.GetContextAsync();
            var body = await new StreamReader(request.Request.InputStream).ReadToEndAsync();
            request.Response.Close();
            return body;
        });

        await using (var context = server.Database.CreateContext())
        {
            var package = new MemoryStream();
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
            {
                await using (var writer = new StreamWriter(zip.CreateEntry("I10Web.nuspec").Open()))
                    await writer.WriteAsync("<package><metadata><id>I10Web</id><version>1.0.0</version></metadata></package>");
                await using (var writer = new StreamWriter(zip.CreateEntry("web.config").Open()))
                    await writer.WriteAsync("<configuration><add greeting=\"#{Greeting}\" password=\"#{DbPassword}\" /></configuration>");
                await using (var writer = new StreamWriter(zip.CreateEntry("web.Dev.config").Open()))
                    await writer.WriteAsync("<configuration xmlns:xdt=\"http://schemas.microsoft.com/XML-Document-Transform\"><add environment=\"Dev\" xdt:Transform=\"SetAttributes(environment)\" /></configuration>");
            }
            await File.WriteAllBytesAsync(Path.Combine(AppContext.BaseDirectory, "Repository", "I10Web.1.0.0.nupkg"), package.ToArray());
            context.Packages.Add(new Package { PackageIdentification = "I10Web", Version = "1.0.0", FileName = "I10Web.1.0.0.nupkg", SizeInBytes = (int)package.Length, Created = DateTimeOffset.UtcNow });
            // only web-01 is enabled, in Dev and of role web; each of the others would fail the step (nothing listens on port 1)
            context.Targets.AddRange(
                NewTarget("web-01", agentPort, agentThumbprint, $"{devId}", "web"),
                NewTarget("web-prod", 1, agentThumbprint, $"{prodId}", "web"),
                NewTarget("db-01", 1, agentThumbprint, $"{devId}", "db"),
                NewTarget("web-off", 1, agentThumbprint, $"{devId}", "web", disabled: true));
            await context.SaveChangesAsync();
        }
        var releaseId = await CreateReleaseAsync("1.0.0",
            Step("Deploy site", "IIS", "\"ActionPackagePackageId\":\"I10Web\",\"ActionPackageSubstituteVariablesInFiles\":\"web.config\",\"ActionPackageAutomaticallyRunConfigurationTransformationFiles\":true,\"ActionIisWebSiteWebSiteName\":\"Shop\"", "web"),
            Step("Smoke test", "Script", "\"ActionScriptScriptBody\":\"Write-Output \\\"#{Greeting} from #{EnvironmentName}, secret of $($env:DbPassword.Length) characters\\\"\"", "web"),
            Step("Notify", "http.request", $"\"ActionExecutionLocation\":\"Server\",\"ActionHttpUrl\":\"http://127.0.0.1:{hookPort}/done\",\"ActionHttpMethod\":\"POST\",\"ActionHttpBody\":\"#{{ProjectName}} #{{ReleaseVersion}} #{{EnvironmentName}}\""));

        // J80: the pinned package and the snapshot, its sensitive value masked
        Assert.Contains("\"packageIdentifier\":\"I10Web\"", await client.GetStringAsync($"/api/Release/SelectedPackages/{releaseId}"));
        var snapshot = await client.GetStringAsync($"/api/Release/VariableSnapshot/{releaseId}");
        Assert.Contains("\"value\":\"Hello\"", snapshot);
        Assert.Contains("\"value\":null,\"isSensitive\":true", snapshot);

        // J85: the licence gate stays in force
        var queue = await client.PostAsJsonAsync("/api/Deployment", new { ProjectId = projectId, ReleaseId = releaseId, EnvironmentId = devId });
        Assert.Equal(HttpStatusCode.BadRequest, queue.StatusCode);
        Assert.Contains("license is not configured, invalid, or expired", await queue.Content.ReadAsStringAsync());

        // J86: what J85 would have written, run by the Worker
        var (taskId, deploymentId) = await QueueAsync(releaseId);
        Assert.Equal("Success", await WaitForStateAsync(taskId, "Success", "Failed"));
        var log = await client.GetStringAsync($"/api/TasksLog/{taskId}");
        foreach (var text in new[] { "Deploy site", "Smoke test", "Notify", "Package I10Web.1.0.0.nupkg uploaded.", "Files with variables substituted: 1", "Files transformed: 1", "Status code 200" })
            Assert.Contains(text, log);
        Assert.Contains("Hello from Dev, secret of 6 characters", log);
        Assert.Equal("Shop 1.0.0 Dev", await hookBody);
        var config = await File.ReadAllTextAsync(Directory.GetFiles(agent.WorkRoot, "web.config", SearchOption.AllDirectories).Single());
        Assert.Equal("<configuration><add greeting=\"Hello\" password=\"s3cret\" environment=\"Dev\" /></configuration>", config);

        // J87-J90: the deployment, its history and the dashboard
        Assert.Contains("\"taskState\":\"Success\"", await client.GetStringAsync($"/api/DeploymentHistory/Deployment?deploymentId={deploymentId}"));
        Assert.Contains("\"taskState\":\"Success\"", await client.GetStringAsync($"/api/DeploymentHistory/AllForProject?projectId={projectId}"));
        Assert.Contains($"\"releaseId\":{releaseId}", await client.GetStringAsync($"/api/Deployment/{deploymentId}"));
        Assert.Contains("\"taskState\":\"Success\"", await client.GetStringAsync($"/api/Deployment/SummaryForProject?projectId={projectId}"));
        var dashboard = await client.GetStringAsync("/api/Dashboard/LatestForAllProjects");
        Assert.Contains("\"projectName\":\"Shop\"", dashboard);
        Assert.Contains("\"environmentName\":\"Dev\",\"environmentId\":" + devId + ",\"releaseVersion\":\"1.0.0\"", dashboard);
        Assert.Contains("\"taskState\":\"Success\"", dashboard);
    }

    [Fact]
    public async Task FailedStepSkipsLaterStepsButRunsAlwaysSteps()
    {
        var releaseId = await CreateReleaseAsync("2.0",
            Step("Migrate", "Script", "\"ActionExecutionLocation\":\"Server\",\"ActionScriptScriptBody\":\"throw 'database unreachable'\""),
            Step("Warm up", "Script", "\"ActionExecutionLocation\":\"Server\",\"ActionScriptScriptBody\":\"Write-Output 'warmed up'\""),
            Step("Clean up", "Script", "\"ActionExecutionLocation\":\"Server\",\"ActionScriptScriptBody\":\"Write-Output 'cleaned up'\"", runCondition: "Always"));
        var (taskId, deploymentId) = await QueueAsync(releaseId);

        Assert.Equal("Failed", await WaitForStateAsync(taskId, "Success", "Failed"));
        var log = await client.GetStringAsync($"/api/TasksLog/{taskId}");
        Assert.Contains("database unreachable", log);
        Assert.Contains("cleaned up", log);
        Assert.DoesNotContain("Warm up", log);
        Assert.Contains("\"taskState\":\"Failed\"", await client.GetStringAsync($"/api/DeploymentHistory/Deployment?deploymentId={deploymentId}"));
        Assert.Contains($"\"id\":{taskId}", await client.GetStringAsync("/api/Tasks/failed?pageNumber=1"));
    }

    [Fact]
    public async Task ManualInterventionWaitsForApprovalRejectionOrCancellation()
    {
        var releaseId = await CreateReleaseAsync("3.0",
            Step("Sign-off", "ManualIntervention", "\"ActionManualInterventionInstructions\":\"Check the shop first.\""),
            Step("Go live", "Script", "\"ActionExecutionLocation\":\"Server\",\"ActionScriptScriptBody\":\"Write-Output 'live'\""));
        var approved = await QueueAsync(releaseId);
        var rejected = await QueueAsync(releaseId);
        var cancelled = await QueueAsync(releaseId);
        foreach (var (taskId, _) in new[] { approved, rejected, cancelled })
            Assert.Equal("AwaitingManualApproval", await WaitForStateAsync(taskId, "AwaitingManualApproval"));

        // J91
        var pending = await client.GetFromJsonAsync<JsonElement[]>($"/api/ManualIntervention/pending?projectId={projectId}");
        Assert.Equal(3, pending.Length);
        var interventionOf = (int taskId) => pending.Single(p => p.GetProperty("taskId").GetInt32() == taskId).GetProperty("id").GetInt32();
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/api/ManualIntervention/task/{approved.TaskId}")).StatusCode);
        var viewer = await UserClients.CreateUserClientAsync(server, "viewer", "ProjectViewer");
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PostAsJsonAsync($"/api/ManualIntervention/{interventionOf(approved.TaskId)}/approve", new { Notes = "" })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PostAsJsonAsync($"/api/ManualIntervention/{interventionOf(rejected.TaskId)}/reject", new { Notes = "" })).StatusCode);

        // J92, J93, J96
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync($"/api/ManualIntervention/{interventionOf(approved.TaskId)}/approve", new { Notes = "fine" })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync($"/api/ManualIntervention/{interventionOf(approved.TaskId)}/approve", new { Notes = "twice" })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync($"/api/ManualIntervention/{interventionOf(rejected.TaskId)}/reject", new { Notes = "not today" })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync($"/api/Tasks/{cancelled.TaskId}/cancel", null)).StatusCode);

        Assert.Equal("Success", await WaitForStateAsync(approved.TaskId, "Success", "Failed"));
        var log = await client.GetStringAsync($"/api/TasksLog/{approved.TaskId}");
        Assert.Contains("Approved by admin. Notes: fine", log);
        Assert.Contains("live", log);
        await Task.Delay(TimeSpan.FromSeconds(3));
        Assert.Equal("Failed", await WaitForStateAsync(rejected.TaskId, "Failed"));
        var rejectedLog = (await client.GetFromJsonAsync<JsonElement[]>($"/api/TasksLog/{rejected.TaskId}")).Single();
        Assert.Equal("Failed", rejectedLog.GetProperty("status").GetString());
        Assert.Contains("Rejected by admin. Notes: not today", rejectedLog.ToString());
        Assert.Equal("Cancelled", await WaitForStateAsync(cancelled.TaskId, "Cancelled"));
        Assert.Contains("\"taskState\":\"Cancelled\"", await client.GetStringAsync($"/api/DeploymentHistory/Deployment?deploymentId={cancelled.DeploymentId}"));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/ManualIntervention/task/{approved.TaskId}")).StatusCode);
        Assert.Empty(await client.GetFromJsonAsync<JsonElement[]>("/api/ManualIntervention/pending"));
    }

    [Fact]
    public async Task QueuedDeploymentWaitsUntilItsDeploymentAndHistoryAreWritten()
    {
        // DeploymentController saves the task before its deployment and history; the Worker polls in between
        var releaseId = await CreateReleaseAsync("5.0", Step("Quick", "Script", "\"ActionExecutionLocation\":\"Server\",\"ActionScriptScriptBody\":\"Write-Output 'ok'\""));
        var (taskId, _) = await QueueAsync(releaseId, pauseAfterTask: TimeSpan.FromSeconds(7));
        Assert.Equal("Success", await WaitForStateAsync(taskId, "Success", "Failed"));
    }

    [Fact]
    public async Task TasksAreCancelledWhileQueuedOrUntrackedButNotOnceStepsRun()
    {
        var releaseId = await CreateReleaseAsync("4.0", Step("Slow", "Script", "\"ActionExecutionLocation\":\"Server\",\"ActionScriptScriptBody\":\"Start-Sleep -Seconds 8\""));
        var queued = await QueueAsync(releaseId);
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync($"/api/Tasks/{queued.TaskId}/cancel", null)).StatusCode);
        Assert.Contains("\"taskState\":\"Cancelled\"", await client.GetStringAsync($"/api/DeploymentHistory/Deployment?deploymentId={queued.DeploymentId}"));
        var again = await client.PostAsync($"/api/Tasks/{queued.TaskId}/cancel", null);
        Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
        Assert.Contains("already in a terminal state: Cancelled", await again.Content.ReadAsStringAsync());

        var running = await QueueAsync(releaseId);
        Assert.Equal("InProgress", await WaitForStateAsync(running.TaskId, "InProgress"));
        await Task.Delay(1000);
        var refused = await client.PostAsync($"/api/Tasks/{running.TaskId}/cancel", null);
        Assert.Contains("steps have already started executing", await refused.Content.ReadAsStringAsync());
        Assert.Contains($"\"id\":{running.TaskId}", await client.GetStringAsync("/api/Tasks/running?pageNumber=1"));

        // a system task left InProgress by a stopped server is not tracked: any signed-in user may end it
        int untracked;
        await using (var context = server.Database.CreateContext())
        {
            var task = new Data.Models.Task { Name = "TestEmail", Description = "Test e-mail", State = "InProgress", Queued = DateTimeOffset.UtcNow, Started = DateTimeOffset.UtcNow };
            context.Tasks.Add(task);
            await context.SaveChangesAsync();
            untracked = task.Id;
        }
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync($"/api/Tasks/{untracked}/cancel", null)).StatusCode);
        Assert.Contains("\"state\":\"Cancelled\"", await client.GetStringAsync($"/api/Tasks/{untracked}"));
        Assert.Contains($"\"id\":{untracked}", await client.GetStringAsync("/api/Tasks/cancelled?pageNumber=1"));
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsync("/api/Tasks/999999/cancel", null)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/api/Tasks/queued?pageNumber=0")).StatusCode);
        Assert.Equal("Success", await WaitForStateAsync(running.TaskId, "Success", "Failed"));
    }

    [Fact]
    public async Task ReleasesListInVersionOrderAndRefuseWhatTheyCannotPin()
    {
        var step = Step("Run", "Script", "\"ActionScriptScriptBody\":\"Write-Output 1\"");
        foreach (var version in new[] { "1", "10.0", "2.0-rc", "1.5.2" }) await CreateReleaseAsync(version, step);

        // J79: free-text versions order numerically, a suffix aside
        var versions = (await client.GetFromJsonAsync<JsonElement[]>($"/api/Release?projectId={projectId}")).Select(r => r.GetProperty("version").GetString());
        Assert.Equal(new[] { "10.0", "2.0-rc", "1.5.2", "1" }, versions);
        Assert.Contains("\"totalRecords\":2", await client.GetStringAsync($"/api/Release/AllForProjectPaginated?pageNumber=1&projectId={projectId}&containsVersion=.0"));
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"/api/Release/AllForProjectPaginated?pageNumber=0&projectId={projectId}")).StatusCode);
        Assert.Contains("\"version\":\"10.0\"", await client.GetStringAsync($"/api/Release/LatestReleaseForProject/{projectId}"));
        Assert.Equal(3, (await client.GetFromJsonAsync<JsonElement[]>($"/api/Release/LatestUndeployedReleases/{projectId}")).Length);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/Release/999999")).StatusCode);

        // J81: refusals
        Assert.Contains("An existing release with this version was found.", await PostReleaseAsync("1"));
        Assert.Contains("references a package which does not exist", await PostReleaseAsync("5.0", Step("Site", "IIS", "\"ActionPackagePackageId\":\"Missing\"", "web")));
        await using (var context = server.Database.CreateContext())
        {
            context.Processes.RemoveRange(context.Processes);
            await context.SaveChangesAsync();
        }
        Assert.Contains("no deployment process defined", await PostReleaseAsync("6.0", null));

        // J82: a new snapshot takes the current variables
        var releaseId = (await client.GetFromJsonAsync<JsonElement>($"/api/Release/LatestReleaseForProject/{projectId}")).GetProperty("id").GetInt32();
        await using (var context = server.Database.CreateContext())
        {
            var bucket = context.Variables.Single();
            bucket.Json = bucket.Json.Replace("Hello", "Hi");
            await context.SaveChangesAsync();
        }
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync($"/api/Release/CreateVariableSnapshot/{releaseId}", null)).StatusCode);
        Assert.Contains("\"value\":\"Hi\"", await client.GetStringAsync($"/api/Release/VariableSnapshot/{releaseId}"));

        // J83, J84: deleting a release deletes its deployments and their history
        var (_, deploymentId) = await QueueAsync(releaseId, "Cancelled");
        Assert.Contains("\"totalRecords\":1", await client.GetStringAsync($"/api/Release/DeploymentHistory?releaseId={releaseId}&pageNumber=1"));
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/Release?id={releaseId}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Deployment/{deploymentId}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"/api/DeploymentHistory/PreviousDeployments?deploymentId={deploymentId}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync($"/api/Release?id={releaseId}")).StatusCode);
    }

    private static string Step(string name, string actionType, string properties, string role = null, string runCondition = "Success")
        => $"{{\"Id\":\"{Guid.NewGuid()}\",\"Name\":\"{name}\",\"RunCondition\":\"{runCondition}\",\"TargetRoles\":[{(role == null ? "" : $"{{\"Name\":\"{role}\"}}")}],"
           + $"\"StepActions\":[{{\"Id\":\"{Guid.NewGuid()}\",\"Name\":\"{name}\",\"ActionType\":\"{actionType}\",\"Properties\":{{{properties}}}}}]}}";

    /// <summary>Sets the project's process to the steps (none: leaves it) and posts a release (J81).</summary>
    private async Task<string> PostReleaseAsync(string version, params string[] steps)
    {
        if (steps != null)
        {
            await using var context = server.Database.CreateContext();
            context.Processes.RemoveRange(context.Processes);
            context.Processes.Add(new Data.Models.Process { ProjectId = projectId, Json = $"{{\"Steps\":[{string.Join(",", steps)}]}}", Created = DateTimeOffset.UtcNow });
            await context.SaveChangesAsync();
        }
        var response = await client.PostAsJsonAsync("/api/Release", new { ProjectId = projectId, Version = version });
        return (int)response.StatusCode + " " + await response.Content.ReadAsStringAsync();
    }

    private async Task<int> CreateReleaseAsync(string version, params string[] steps)
    {
        var response = await PostReleaseAsync(version, steps);
        Assert.StartsWith("201 ", response);
        return JsonDocument.Parse(response[4..]).RootElement.GetProperty("id").GetInt32();
    }

    /// <summary>The task, deployment and history rows that J85 writes for a deployment to Dev.</summary>
    private async Task<(int TaskId, int DeploymentId)> QueueAsync(int releaseId, string state = "Queued", TimeSpan pauseAfterTask = default)
    {
        await using var context = server.Database.CreateContext();
        var release = await context.Releases.FindAsync(releaseId);
        var task = new Data.Models.Task { Name = "Deploy", Description = $"Deploy Shop release {release!.Version} to Dev", State = state, Queued = DateTimeOffset.UtcNow, ProjectId = projectId, EnvironmentId = devId };
        await using var transaction = pauseAfterTask == default ? await context.Database.BeginTransactionAsync() : null;
        context.Tasks.Add(task);
        await context.SaveChangesAsync();
        await Task.Delay(pauseAfterTask);
        var deployment = new Deployment { ProjectId = projectId, EnvironmentId = devId, ReleaseId = releaseId, TaskId = task.Id, Json = "{}", Created = DateTimeOffset.UtcNow, CreatedBy = "admin" };
        context.DeploymentHistories.Add(new DeploymentHistory
        {
            Deployment = deployment, ProjectId = projectId, ReleaseId = releaseId, ReleaseVersion = release.Version, EnvironmentId = devId,
            DeployedBy = "admin", CreatedOn = DateTimeOffset.UtcNow, QueuedOn = task.Queued, TaskState = state, TaskId = task.Id
        });
        await context.SaveChangesAsync();
        if (transaction != null) await transaction.CommitAsync();
        return (task.Id, deployment.Id);
    }

    private async Task<string> WaitForStateAsync(int taskId, params string[] states)
    {
        var state = "";
        for (var i = 0; i < 120 && !states.Contains(state); i++)
        {
            if (i > 0) await Task.Delay(500);
            state = (await client.GetFromJsonAsync<JsonElement>($"/api/Tasks/{taskId}")).GetProperty("state").GetString();
        }
        return state;
    }

    private static Target NewTarget(string name, int port, string thumbprint, string environments, string roles, bool disabled = false)
        => new() { Name = name, Hostname = "127.0.0.1", Port = port, Thumbprint = thumbprint, Environments = environments, Roles = roles, Disabled = disabled, Json = "{}", Created = DateTimeOffset.UtcNow };
}

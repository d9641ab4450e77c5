using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using prireNo.Data.Models;
using prireNo.Services.Certificate;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

/// <summary>The server on a database of its own, and the stand-in agent (stubs/pelvaRia.Agent) trusting its certificate.</summary>
public sealed class TargetHost : IDisposable
{
    private readonly AgentProcess agent = new();

    public ServerHost Server { get; } = new("prireno_tests_i7_targets");

    public int AgentPort => agent.Port;

    public string? AgentThumbprint => agent.Thumbprint;

    public void Dispose()
    {
        agent.Dispose();
        Server.Dispose();
    }
}

public class TargetTests : IClassFixture<TargetHost>
{
    private readonly TargetHost host;
    private readonly ServerHost server;

    public TargetTests(TargetHost host)
    {
        this.host = host;
        server = host.Server;
    }

    private async Task<int> AddTargetAsync(string name, string environments, string roles, string health = "Healthy", bool disabled = false, string thumbprint = "AA")
    {
        using var context = server.Database.CreateContext();
        var target = new Target
        {
            Name = name, Hostname = "127.0.0.1", Port = host.AgentPort, Thumbprint = thumbprint, Environments = environments, Roles = roles, Disabled = disabled,
            Json = $"{{\"Health\":{{\"Status\":\"{health}\"}}}}", Created = DateTimeOffset.UtcNow, CreatedBy = "admin",
        };
        context.Targets.Add(target);
        await context.SaveChangesAsync();
        return target.Id;
    }

    private static async Task<string[]> NamesAsync(HttpClient client, string query)
    {
        var page = await client.GetFromJsonAsync<JsonElement>("/api/Target?pageNumber=1&" + query);
        return page.GetProperty("data").EnumerateArray().Select(t => t.GetProperty("name").GetString()!).Order().ToArray();
    }

    private object Dto(string name, string thumbprint, bool disabled = false, int environmentId = 1) =>
        new { name, hostname = "127.0.0.1", port = host.AgentPort, thumbprint, disabled, roles = new[] { new { name = "web" } }, environments = new[] { new { id = environmentId } } };

    [Fact]
    public async Task BrowseAndFilterTargets()
    {
        var client = await server.CreateAdminClientAsync();
        var web = await AddTargetAsync("list-web", "1", "web");
        await AddTargetAsync("list-db", "2", "db", "Unavailable");
        await AddTargetAsync("list-old", "1|2", "web|worker", disabled: true);

        Assert.Equal(new[] { "list-db", "list-web" }, await NamesAsync(client, "containsName=list-"));
        Assert.Equal(new[] { "list-db" }, await NamesAsync(client, "containsName=list-&hasEnvironments=2"));
        Assert.Equal(new[] { "list-web" }, await NamesAsync(client, "containsName=list-&isHealthy=true&hasRoles=web&hasEnvironments=1"));
        Assert.Equal(new[] { "list-old" }, await NamesAsync(client, "containsName=list-&isDisabled=true&hasRoles=worker"));
        var target = await client.GetFromJsonAsync<JsonElement>($"/api/Target/{web}");
        Assert.Equal("list-web", target.GetProperty("name").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/api/Target?pageNumber=0")).StatusCode);
    }

    [Fact]
    public async Task TargetHealthSummary()
    {
        var client = await server.CreateAdminClientAsync();
        var environmentId = await EnvironmentTests.CreateEnvironmentAsync(client, "Summary");
        await AddTargetAsync("summary-up", environmentId.ToString(), "web");
        await AddTargetAsync("summary-down", environmentId.ToString(), "web", "Unavailable");
        await AddTargetAsync("summary-off", environmentId.ToString(), "web", disabled: true);

        var summary = await client.GetFromJsonAsync<JsonElement>($"/api/Target/Summary/Environment?environmentId={environmentId}");
        Assert.Equal((1, 1, 1, 3), (summary.GetProperty("healthy").GetInt32(), summary.GetProperty("unavailable").GetInt32(), summary.GetProperty("disabled").GetInt32(), summary.GetProperty("total").GetInt32()));
        var all = await client.GetFromJsonAsync<JsonElement>("/api/Target/Summary");
        Assert.Equal(all.GetProperty("healthy").GetInt32() + all.GetProperty("unavailable").GetInt32() + all.GetProperty("disabled").GetInt32(), all.GetProperty("total").GetInt32());
        var noRoles = await UserClients.CreateUserClientAsync(server, "summarynoroles", null);
        Assert.Equal(HttpStatusCode.Forbidden, (await noRoles.GetAsync("/api/Target/Summary")).StatusCode);
    }

    [Fact]
    public async Task RegisteringTargetNeedsValidLicence()
    {
        var client = await server.CreateAdminClientAsync();

        var incomplete = await client.PostAsJsonAsync("/api/Target", new { name = "new", port = host.AgentPort, thumbprint = host.AgentThumbprint });
        Assert.Equal(HttpStatusCode.BadRequest, incomplete.StatusCode);
        Assert.Contains("The Hostname field is required.", await incomplete.Content.ReadAsStringAsync());
        var response = await client.PostAsJsonAsync("/api/Target", Dto("new", host.AgentThumbprint!));
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("license is not configured, invalid, or expired", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UpdateTargetWithAgentHandshake()
    {
        var client = await server.CreateAdminClientAsync();
        var id = await AddTargetAsync("update-agent", "1", "db", "Unavailable", disabled: true, thumbprint: "OLD");

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"/api/Target?id={id}", Dto("update-agent", host.AgentThumbprint!, environmentId: 2))).StatusCode);
        var target = await client.GetFromJsonAsync<JsonElement>($"/api/Target/{id}");
        Assert.Equal(("2", "web", false), (target.GetProperty("environments").GetString(), target.GetProperty("roles").GetString(), target.GetProperty("disabled").GetBoolean()));
        Assert.Contains("\"Healthy\"", target.GetProperty("json").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync("/api/Target?id=9999", Dto("missing", host.AgentThumbprint!))).StatusCode);
    }

    [Fact]
    public async Task AgentWithAnotherThumbprintIsRefusedUnlessTargetIsDisabled()
    {
        var client = await server.CreateAdminClientAsync();
        var id = await AddTargetAsync("rekey", "1", "web", thumbprint: host.AgentThumbprint!);

        var wrong = await client.PutAsJsonAsync($"/api/Target?id={id}", Dto("rekey", new string('1', 40)));
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        Assert.Contains("failed to respond to the health check request", await wrong.Content.ReadAsStringAsync());
        // disabling makes no handshake
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"/api/Target?id={id}", Dto("rekey", new string('1', 40), disabled: true))).StatusCode);
    }

    [Fact]
    public async Task DeleteTarget()
    {
        var client = await server.CreateAdminClientAsync();
        var id = await AddTargetAsync("delete", "1", "web");

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/Target?id={id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Target/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync($"/api/Target?id={id}")).StatusCode);
    }

    [Fact]
    public async Task ListTargetRoles()
    {
        var client = await server.CreateAdminClientAsync();
        await AddTargetAsync("roles", "1", "roles-a|roles-b");

        var roles = await client.GetFromJsonAsync<JsonElement>("/api/TargetRoles");
        var names = roles.EnumerateArray().Select(r => r.GetProperty("name").GetString()).ToList();
        Assert.Contains("roles-a", names);
        Assert.Contains("roles-b", names);
        Assert.Equal(names.Distinct().Order(), names);
    }

    [Fact]
    public async Task ShowServerCertificate()
    {
        var client = await server.CreateAdminClientAsync();

        var certificate = await client.GetFromJsonAsync<JsonElement>("/api/Certificates/pelvaria");
        Assert.Equal(new CertificateService().LoadCertificate("pelvaRia Server")!.Thumbprint, certificate.GetProperty("thumbprint").GetString());
    }

    [Fact]
    public async Task TargetsAreFilteredToTheCallersEnvironments()
    {
        var admin = await server.CreateAdminClientAsync();
        var own = await EnvironmentTests.CreateEnvironmentAsync(admin, "Scoped own");
        var other = await EnvironmentTests.CreateEnvironmentAsync(admin, "Scoped other");
        var ownTarget = await AddTargetAsync("scoped-own", $"{own}", "web");
        var hidden = await AddTargetAsync("scoped-other", $"{other}", "web");
        var viewer = await UserClients.CreateUserClientAsync(server, "targetviewer", "EnvironmentViewer", own);

        Assert.Equal(new[] { "scoped-own" }, await NamesAsync(viewer, "containsName=scoped-"));
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.GetAsync($"/api/Target/{hidden}")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.GetAsync($"/api/Target/Summary/Environment?environmentId={other}")).StatusCode);
        // a viewer manages no target
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.DeleteAsync($"/api/Target?id={hidden}")).StatusCode);
        // a manager of one environment manages only that environment's targets
        var manager = await UserClients.CreateUserClientAsync(server, "targetmanager", "EnvironmentManager", own);
        Assert.Equal(HttpStatusCode.Forbidden, (await manager.PutAsJsonAsync($"/api/Target?id={hidden}", Dto("scoped-other", "AA", disabled: true, environmentId: other))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await manager.PutAsJsonAsync($"/api/Target?id={ownTarget}", Dto("scoped-own", "AA", disabled: true, environmentId: other))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await manager.DeleteAsync($"/api/Target?id={hidden}")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await manager.DeleteAsync($"/api/Target?id={ownTarget}")).StatusCode);
        var noRoles = await UserClients.CreateUserClientAsync(server, "targetnoroles", null);
        Assert.Equal(HttpStatusCode.Forbidden, (await noRoles.GetAsync("/api/Target?pageNumber=1")).StatusCode);
    }
}

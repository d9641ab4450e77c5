using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using prireNo.DataProtection;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public class VariableTests(VariablesDatabase host) : IClassFixture<VariablesDatabase>
{
    [Fact]
    public async Task ViewProjectVariables()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("View");
        Assert.Equal(0, (await GetAsync(client, $"/api/ProjectVariables/{id}")).GetProperty("variables").GetArrayLength());

        await client.PutAsJsonAsync($"/api/ProjectVariables/{id}", Variables(("Zone", "a", false), ("Api", "b", false)));
        var names = (await GetAsync(client, $"/api/ProjectVariables/{id}")).GetProperty("variables").EnumerateArray().Select(v => v.GetProperty("name").GetString());
        Assert.Equal(new[] { "Api", "Zone" }, names);
    }

    [Fact]
    public async Task SaveProjectVariables()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("Save");

        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync($"/api/ProjectVariables/{id}", Variables((" Url ", "https://x", false)))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync($"/api/ProjectVariables/{id}", Variables())).StatusCode);
        var updated = await client.PutAsJsonAsync($"/api/ProjectVariables/{id}", Variables(("Url", "https://y", false)));
        Assert.Equal("https://y", (await ProjectHost.JsonAsync(updated)).GetProperty("variables")[0].GetProperty("values")[0].GetProperty("value").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync("/api/ProjectVariables/9999", Variables())).StatusCode);
    }

    [Fact]
    public async Task SensitiveValuesAreStoredEncryptedAndNeverReturned()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("Secrets");

        var created = await ProjectHost.JsonAsync(await client.PostAsJsonAsync($"/api/ProjectVariables/{id}", Variables(("Password", "p@ss", true))));
        var kept = await ProjectHost.JsonAsync(await client.PutAsJsonAsync($"/api/ProjectVariables/{id}", Variables(("Password", "", true))));
        var read = await GetAsync(client, $"/api/ProjectVariables/{id}");
        static JsonElement Value(JsonElement v) => v.GetProperty("variables")[0].GetProperty("values")[0].GetProperty("value");
        Assert.All(new[] { created, kept, read }, v => Assert.Equal(JsonValueKind.Null, Value(v).ValueKind));
        Assert.Equal("p@ss", await StoredValueAsync("Project", id)); // an empty value keeps the stored one
        await client.PutAsJsonAsync($"/api/ProjectVariables/{id}", kept); // an answer sent back as it came
        Assert.Equal("p@ss", await StoredValueAsync("Project", id));

        var set = await ProjectHost.JsonAsync(await client.PostAsJsonAsync("/api/LibraryVariableSet", Set("Secret set", ("Token", "t0k", true))));
        var setId = set.GetProperty("id").GetInt32();
        var setUpdated = await ProjectHost.JsonAsync(await client.PutAsJsonAsync($"/api/LibraryVariableSet/{setId}", Set("Secret set", ("Token", null, true))));
        var setRead = await GetAsync(client, $"/api/LibraryVariableSet/{setId}");
        Assert.All(new[] { set, setUpdated, setRead }, s => Assert.Equal(JsonValueKind.Null, s.GetProperty("variables")[0].GetProperty("values")[0].GetProperty("value").ValueKind));
        Assert.Equal("t0k", await StoredValueAsync("Library", setId));
    }

    [Fact]
    public async Task EffectiveNamesFollowLinkOrderAndProjectWins()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("Effective");
        var first = await CreateSetAsync(client, "First", ("Region", "eu", false), ("Key", "k", true));
        var second = await CreateSetAsync(client, "Second", ("Region", "us", false), ("Url", "u", false));
        await client.PutAsJsonAsync($"/api/ProjectVariables/{id}", Variables(("url", "mine", false)));

        await client.PutAsJsonAsync($"/api/projects/{id}/libraryvariablesetlinks", new[] { Link(first, 1), Link(second, 2) });
        var names = (await GetAsync(client, $"/api/ProjectVariables/{id}/effective-names")).EnumerateArray()
            .ToDictionary(n => n.GetProperty("name").GetString()!, n => (n.GetProperty("source").GetString(), n.GetProperty("isSensitive").GetBoolean()));
        Assert.Equal(("Second", false), names["Region"]);
        Assert.Equal(("First", true), names["Key"]);
        Assert.Equal(("Project", false), names["url"]);
        Assert.Equal(3, names.Count);

        await client.PutAsJsonAsync($"/api/projects/{id}/libraryvariablesetlinks", new[] { Link(first, 2), Link(second, 1) });
        var region = (await GetAsync(client, $"/api/ProjectVariables/{id}/effective-names")).EnumerateArray().Single(n => n.GetProperty("name").GetString() == "Region");
        Assert.Equal(first, region.GetProperty("libraryVariableSetId").GetInt32());
    }

    [Fact]
    public async Task BrowseLibraryVariableSets()
    {
        var client = await host.ClientAsync();
        var id = await CreateSetAsync(client, "Browsed", ("A", "1", false), ("B", "2", false));

        var summary = (await GetAsync(client, "/api/LibraryVariableSet")).EnumerateArray().Single(s => s.GetProperty("id").GetInt32() == id);
        Assert.Equal(2, summary.GetProperty("variableCount").GetInt32());
        Assert.Equal("Browsed", (await GetAsync(client, $"/api/LibraryVariableSet/{id}")).GetProperty("name").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/LibraryVariableSet/9999")).StatusCode);
    }

    [Fact]
    public async Task SeeLibraryVariableSetUsage()
    {
        var client = await host.ClientAsync();
        var id = await CreateSetAsync(client, "Used");
        var projectId = await host.AddProjectAsync("User");
        await client.PutAsJsonAsync($"/api/projects/{projectId}/libraryvariablesetlinks", new[] { Link(id, 3) });

        var usage = (await GetAsync(client, $"/api/LibraryVariableSet/{id}/usage"))[0];
        Assert.Equal(("User", 3), (usage.GetProperty("projectName").GetString(), usage.GetProperty("sortOrder").GetInt32()));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/LibraryVariableSet/9999/usage")).StatusCode);
    }

    [Fact]
    public async Task CreateLibraryVariableSet()
    {
        var client = await host.ClientAsync();
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("/api/LibraryVariableSet", Set(" Created "))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("/api/LibraryVariableSet", Set("  "))).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict, (await client.PostAsJsonAsync("/api/LibraryVariableSet", Set("Created"))).StatusCode);
    }

    [Fact]
    public async Task UpdateLibraryVariableSet()
    {
        var client = await host.ClientAsync();
        var id = await CreateSetAsync(client, "Before");
        await CreateSetAsync(client, "Taken");

        var updated = await client.PutAsJsonAsync($"/api/LibraryVariableSet/{id}", Set("After", ("V", "1", false)));
        Assert.Equal("After", (await ProjectHost.JsonAsync(updated)).GetProperty("name").GetString());
        Assert.Equal(HttpStatusCode.Conflict, (await client.PutAsJsonAsync($"/api/LibraryVariableSet/{id}", Set("Taken"))).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync("/api/LibraryVariableSet/9999", Set("x"))).StatusCode);
    }

    [Fact]
    public async Task DeleteLibraryVariableSet()
    {
        var client = await host.ClientAsync();
        var id = await CreateSetAsync(client, "Deleted", ("V", "1", false));
        var projectId = await host.AddProjectAsync("Linker");
        await client.PutAsJsonAsync($"/api/projects/{projectId}/libraryvariablesetlinks", new[] { Link(id, 1) });

        Assert.Equal(HttpStatusCode.Conflict, (await client.DeleteAsync($"/api/LibraryVariableSet/{id}")).StatusCode);
        await client.PutAsJsonAsync($"/api/projects/{projectId}/libraryvariablesetlinks", Array.Empty<object>());
        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/LibraryVariableSet/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/api/LibraryVariableSet/{id}")).StatusCode);
        await using var db = host.Server.Database.CreateContext();
        Assert.False(await db.Variables.AnyAsync(v => v.SetType == "Library" && v.OwnedBy == id));
    }

    [Fact]
    public async Task ViewLinkedLibraryVariableSets()
    {
        var client = await host.ClientAsync();
        var a = await CreateSetAsync(client, "Linked A");
        var b = await CreateSetAsync(client, "Linked B");
        var projectId = await host.AddProjectAsync("Links");
        await client.PutAsJsonAsync($"/api/projects/{projectId}/libraryvariablesetlinks", new[] { Link(a, 2), Link(b, 1) });

        var links = (await GetAsync(client, $"/api/projects/{projectId}/libraryvariablesetlinks")).EnumerateArray().Select(l => l.GetProperty("name").GetString());
        Assert.Equal(new[] { "Linked B", "Linked A" }, links);
    }

    [Fact]
    public async Task SetLinkedLibraryVariableSets()
    {
        var client = await host.ClientAsync();
        var id = await CreateSetAsync(client, "Relinked");
        var projectId = await host.AddProjectAsync("Relinking");
        var url = $"/api/projects/{projectId}/libraryvariablesetlinks";

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync(url, new[] { Link(id, 1), Link(id, 7) })).StatusCode);
        Assert.Equal(7, (await GetAsync(client, url))[0].GetProperty("sortOrder").GetInt32()); // a repeated set: the last one wins

        var unknown = await client.PutAsJsonAsync(url, new[] { Link(id, 1), Link(9999, 2) });
        Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
        Assert.Contains("Library variable set(s) not found: 9999.", await unknown.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync("/api/projects/9999/libraryvariablesetlinks", new[] { Link(id, 1) })).StatusCode);
    }

    private async Task<string> StoredValueAsync(string setType, int ownedBy)
    {
        await using var db = host.Server.Database.CreateContext();
        var json = (await db.Variables.SingleAsync(v => v.SetType == setType && v.OwnedBy == ownedBy)).Json;
        var parts = JsonDocument.Parse(json).RootElement.GetProperty("Variables")[0].GetProperty("Values")[0].GetProperty("Value").GetString()!.Split('|');
        var key = DataProtectionUtility.DecryptMasterKeyViaDPAPI(host.Server.Services.GetRequiredService<IConfiguration>()["MasterKey"]!);
        return new EncryptionService(Convert.FromBase64String(key)).Decrypt(parts[0], parts[1]);
    }

    private static async Task<int> CreateSetAsync(HttpClient client, string name, params (string, string?, bool)[] variables) =>
        (await ProjectHost.JsonAsync(await client.PostAsJsonAsync("/api/LibraryVariableSet", Set(name, variables)))).GetProperty("id").GetInt32();

    private static async Task<JsonElement> GetAsync(HttpClient client, string url) => await client.GetFromJsonAsync<JsonElement>(url);

    private static object Link(int setId, int sortOrder) => new { libraryVariableSetId = setId, sortOrder };

    private static object Set(string name, params (string, string?, bool)[] variables) => new { name, variables = Models(variables) };

    private static object Variables(params (string, string?, bool)[] variables) => new { variables = Models(variables) };

    private static object[] Models((string Name, string? Value, bool IsSensitive)[] variables) => variables
        .Select(v => new { id = v.Name.Trim().ToLowerInvariant(), name = v.Name, values = new[] { new { id = "1", value = v.Value, isSensitive = v.IsSensitive } } })
        .ToArray<object>();
}

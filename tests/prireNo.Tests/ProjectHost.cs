using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;

namespace prireNo.Tests;

/// <summary>
/// One server for a test class of the project jobs, with the admin client and projects put into the database
/// directly: creating a project through the API needs a licence, which a test database never has.
/// </summary>
public abstract class ProjectHost : IDisposable
{
    private HttpClient? client;

    protected ProjectHost(string databaseName)
    {
        Server = new ServerHost(databaseName);
    }

    public ServerHost Server { get; }

    public async Task<HttpClient> ClientAsync() => client ??= await Server.CreateAdminClientAsync();

    /// <summary>A project with its group, progression and empty process, as creating one leaves them.</summary>
    public async Task<int> AddProjectAsync(string name)
    {
        await using var db = Server.Database.CreateContext();
        var project = new Project
        {
            Name = name,
            ProjectGroup = new ProjectGroup { Name = name + " group" },
            Progression = new Progression { Name = name + " progression", Json = "{}", CreatedOn = DateTimeOffset.UtcNow },
            Created = DateTimeOffset.UtcNow
        };
        project.Processes.Add(new Process { Json = "{\"Steps\": []}", Created = DateTimeOffset.UtcNow });
        db.Projects.Add(project);
        await db.SaveChangesAsync();
        Server.Services.GetRequiredService<IMemoryCache>().Remove("Projects_All"); // as creating one does
        return project.Id;
    }

    public static async Task<JsonElement> JsonAsync(HttpResponseMessage response) =>
        await response.Content.ReadFromJsonAsync<JsonElement>();

    public void Dispose() => Server.Dispose();
}

public sealed class ProjectsDatabase() : ProjectHost("prireno_tests_i8_projects");

public sealed class VariablesDatabase() : ProjectHost("prireno_tests_i8_variables");

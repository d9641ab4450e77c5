using System.Net;
using System.Net.Http.Json;
using SkiaSharp;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public class ProjectTests(ProjectsDatabase host) : IClassFixture<ProjectsDatabase>
{
    [Fact]
    public async Task BrowseProjectGroups()
    {
        var client = await host.ClientAsync();
        var id = (await ProjectHost.JsonAsync(await client.PostAsJsonAsync("/api/ProjectGroup", new { name = "Browse" }))).GetProperty("id").GetInt32();

        Assert.Contains("\"Browse\"", await client.GetStringAsync("/api/ProjectGroup"));
        Assert.Equal("Browse", (await client.GetFromJsonAsync<Data.Models.ProjectGroup>($"/api/ProjectGroup/{id}"))!.Name);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/ProjectGroup/9999")).StatusCode);
    }

    [Fact]
    public async Task ProjectGroupsShowOnlyTheProjectsTheCallerMayView()
    {
        var client = await host.ClientAsync();
        var seen = await host.AddProjectAsync("Seen");
        var hidden = await host.AddProjectAsync("Hidden");
        await client.PostAsJsonAsync("/api/ProjectGroup", new { name = "Refreshed" }); // a new group refreshes the cached list
        var viewer = await UserClients.CreateUserClientAsync(host.Server, "groupviewer", "ProjectViewer", projectId: seen);

        var groups = await viewer.GetStringAsync("/api/ProjectGroup");
        Assert.Contains("\"Seen\"", groups);
        Assert.DoesNotContain("\"Hidden\"", groups);
        Assert.Contains("\"Hidden\"", await client.GetStringAsync("/api/ProjectGroup"));
        var hiddenGroup = (await client.GetFromJsonAsync<Data.Models.Project>($"/api/Project/{hidden}"))!.ProjectGroupId;
        Assert.Empty((await viewer.GetFromJsonAsync<Data.Models.ProjectGroup>($"/api/ProjectGroup/{hiddenGroup}"))!.Projects);
    }

    [Fact]
    public async Task CreateProjectGroup()
    {
        var client = await host.ClientAsync();
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("/api/ProjectGroup", new { name = "Create", description = "d" })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("/api/ProjectGroup", new { name = "Create" })).StatusCode);
    }

    [Fact]
    public async Task UpdateProjectGroup()
    {
        var client = await host.ClientAsync();
        var id = (await ProjectHost.JsonAsync(await client.PostAsJsonAsync("/api/ProjectGroup", new { name = "Update" }))).GetProperty("id").GetInt32();

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"/api/ProjectGroup?id={id}", new { name = "Updated", description = "new" })).StatusCode);
        Assert.Equal("new", (await client.GetFromJsonAsync<Data.Models.ProjectGroup>($"/api/ProjectGroup/{id}"))!.Description);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync("/api/ProjectGroup?id=9999", new { name = "x" })).StatusCode);
    }

    [Fact]
    public async Task DeleteProjectGroup()
    {
        var client = await host.ClientAsync();
        var projectId = await host.AddProjectAsync("Grouped");
        var usedGroup = (await client.GetFromJsonAsync<Data.Models.Project>($"/api/Project/{projectId}"))!.ProjectGroupId;
        var emptyGroup = (await ProjectHost.JsonAsync(await client.PostAsJsonAsync("/api/ProjectGroup", new { name = "Empty" }))).GetProperty("id").GetInt32();

        var refused = await client.DeleteAsync($"/api/ProjectGroup?id={usedGroup}");
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Contains("referenced by one or more projects", await refused.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/ProjectGroup?id={emptyGroup}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/ProjectGroup/{emptyGroup}")).StatusCode);
    }

    [Fact]
    public async Task BrowseProjects()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("Listed");

        Assert.Contains("\"Listed\"", await client.GetStringAsync("/api/Project"));
        Assert.Equal("Listed", (await client.GetFromJsonAsync<Data.Models.Project>($"/api/Project/{id}"))!.Name);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/Project/9999")).StatusCode);
    }

    [Fact]
    public async Task CreateProjectIsRefusedWithoutLicence()
    {
        var client = await host.ClientAsync();
        var projectId = await host.AddProjectAsync("Licence");
        var progressionId = (await client.GetFromJsonAsync<Data.Models.Project>($"/api/Project/{projectId}"))!.ProgressionId;

        var unnamed = await client.PostAsJsonAsync("/api/Project", new { progressionId });
        Assert.Equal(HttpStatusCode.BadRequest, unnamed.StatusCode);
        Assert.Contains("Project name is required.", await unnamed.Content.ReadAsStringAsync());

        var tooLong = await client.PostAsJsonAsync("/api/Project", new { name = new string('x', 51), progressionId });
        Assert.Contains("at most 50 characters", await tooLong.Content.ReadAsStringAsync());

        var unlicensed = await client.PostAsJsonAsync("/api/Project", new { name = "New", progressionId });
        Assert.Equal(HttpStatusCode.BadRequest, unlicensed.StatusCode);
        Assert.Contains("license is not configured, invalid, or expired", await unlicensed.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UpdateProjectAndLogo()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("Logo");
        var project = (await client.GetFromJsonAsync<Data.Models.Project>($"/api/Project/{id}"))!;

        foreach (var format in new[] { SKEncodedImageFormat.Png, SKEncodedImageFormat.Jpeg })
        {
            Assert.Equal(HttpStatusCode.OK, (await PutProjectAsync(client, project, "Logo", logo: Image(format, 300, 200))).StatusCode);
        }
        var stored = (await client.GetFromJsonAsync<Data.Models.Project>($"/api/Project/{id}"))!.Logo;
        Assert.EndsWith(".jpg", stored);
        Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "ProjectLogos", stored)));

        var text = await PutProjectAsync(client, project, "Logo", logo: "just text"u8.ToArray());
        Assert.Equal(HttpStatusCode.BadRequest, text.StatusCode);
        Assert.Equal("Only JPG and PNG media types are allowed.", (await ProjectHost.JsonAsync(text)).GetProperty("errors").GetProperty("LogoFile")[0].GetString());

        // the default logo clears the stored one; the rename shows in the list at once
        Assert.Equal(HttpStatusCode.OK, (await PutProjectAsync(client, project, "Logo renamed", useDefaultLogo: true)).StatusCode);
        Assert.Null((await client.GetFromJsonAsync<Data.Models.Project>($"/api/Project/{id}"))!.Logo);
        Assert.Contains("\"Logo renamed\"", await client.GetStringAsync("/api/Project"));

        await host.AddProjectAsync("Logo taken");
        Assert.Equal(HttpStatusCode.BadRequest, (await PutProjectAsync(client, project, "Logo taken")).StatusCode);

        project.Id = 9999;
        Assert.Equal(HttpStatusCode.BadRequest, (await PutProjectAsync(client, project, "Missing")).StatusCode);
    }

    [Fact]
    public async Task GetProjectLogo()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("Shown");
        var project = (await client.GetFromJsonAsync<Data.Models.Project>($"/api/Project/{id}"))!;
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Project/logo?projectId={id}")).StatusCode);

        await PutProjectAsync(client, project, "Shown", logo: Image(SKEncodedImageFormat.Png, 400, 250));
        var logo = await client.GetAsync($"/api/Project/logo?projectId={id}");
        Assert.Equal("image/png", logo.Content.Headers.ContentType!.MediaType);
        using var bitmap = SKBitmap.Decode(await logo.Content.ReadAsByteArrayAsync());
        Assert.Equal((160, 100), (bitmap.Width, bitmap.Height)); // resized to a short side of 100 px
    }

    [Fact]
    public async Task DeleteProject()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("Deleted");

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/Project?id={id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Project/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync($"/api/Project?id={id}")).StatusCode);
    }

    [Fact]
    public async Task ViewDeploymentProcesses()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("Processes");

        Assert.Contains($"\"projectId\":{id}", await client.GetStringAsync("/api/Process"));
        var process = await ProjectHost.JsonAsync(await client.GetAsync($"/api/Process/{id}"));
        Assert.Equal(id, process.GetProperty("projectId").GetInt32());
        Assert.Equal(0, process.GetProperty("steps").GetArrayLength());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/api/Process/9999")).StatusCode);
    }

    [Fact]
    public async Task EditDeploymentProcess()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("Edited");

        var saved = await client.PutAsJsonAsync($"/api/Process/{id}", Process(new { actionScriptTimeoutSeconds = 120 }));
        Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
        var step = (await ProjectHost.JsonAsync(await client.GetAsync($"/api/Process/{id}"))).GetProperty("steps")[0];
        Assert.Equal("Dev", step.GetProperty("stepActions")[0].GetProperty("environments")[0].GetProperty("name").GetString());

        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync("/api/Process/9999", Process(new { }))).StatusCode);
    }

    [Fact]
    public async Task ProcessTimeoutsMustLieBetweenZeroAndAnHour()
    {
        var client = await host.ClientAsync();
        var id = await host.AddProjectAsync("Timeouts");

        var bounds = Process(new { actionScriptTimeoutSeconds = 3600, actionIisTimeoutSeconds = 0, actionHttpTimeoutSeconds = 1 });
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync($"/api/Process/{id}", bounds)).StatusCode);

        var outside = await client.PutAsJsonAsync($"/api/Process/{id}", Process(new { actionIisTimeoutSeconds = -1, actionHttpTimeoutSeconds = 3601 }));
        Assert.Equal(HttpStatusCode.BadRequest, outside.StatusCode);
        var problem = await ProjectHost.JsonAsync(outside);
        Assert.Equal("Invalid step configuration.", problem.GetProperty("title").GetString());
        Assert.Contains("IIS timeout", problem.GetProperty("detail").GetString());
        Assert.Contains("HTTP timeout", problem.GetProperty("detail").GetString());
    }

    private static object Process(object properties) => new
    {
        steps = new[]
        {
            new
            {
                id = "s1", name = "Run", targetRoles = Array.Empty<object>(),
                stepActions = new[] { new { id = "a1", name = "Script", actionType = "script", environments = new[] { new { id = 1, name = "Dev" } }, properties } }
            }
        }
    };

    private static Task<HttpResponseMessage> PutProjectAsync(HttpClient client, Data.Models.Project project, string name, byte[]? logo = null, bool useDefaultLogo = false)
    {
        var form = new MultipartFormDataContent
        {
            { new StringContent(project.Id.ToString()), "Id" },
            { new StringContent(name), "Name" },
            { new StringContent(project.ProjectGroupId.ToString()), "ProjectGroupId" },
            { new StringContent(project.ProgressionId.ToString()), "ProgressionId" },
            { new StringContent(useDefaultLogo.ToString()), "UseDefaultLogo" }
        };
        if (logo != null) form.Add(new ByteArrayContent(logo), "LogoFile", "logo.bin");
        return client.PutAsync("/api/Project", form);
    }

    private static byte[] Image(SKEncodedImageFormat format, int width, int height)
    {
        using var bitmap = new SKBitmap(width, height);
        bitmap.Erase(SKColors.SteelBlue);
        using var image = SKImage.FromBitmap(bitmap);
        return image.Encode(format, 90).ToArray();
    }
}

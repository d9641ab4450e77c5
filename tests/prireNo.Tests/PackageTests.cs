using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using prireNo.Services.AccessToken;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public class PackageTests : IDisposable
{
    private readonly ServerHost server = new("prireno_tests_i9_packages");

    public void Dispose() => server.Dispose();

    private static string Repository => Path.Combine(AppContext.BaseDirectory, "Repository");

    internal static byte[] Nupkg(string id, string version, string description = "A test package")
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            using (var writer = new StreamWriter(zip.CreateEntry(id + ".nuspec").Open()))
            {
                writer.Write($"<?xml version=\"1.0\"?><package xmlns=\"http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd\"><metadata><id>{id}</id><version>{version}</version><authors>tests</authors><description>{description}</description></metadata></package>");
            }
            using (var writer = new StreamWriter(zip.CreateEntry("content/web.config").Open()))
            {
                writer.Write("<configuration>#{Greeting}</configuration>");
            }
        }
        return stream.ToArray();
    }

    internal static MultipartFormDataContent Form(byte[] file, string fileName, bool overwrite = false) => new()
    {
        { new ByteArrayContent(file), "PackageFile", fileName },
        { new StringContent(overwrite.ToString()), "OverWriteExisting" }
    };

    private static async Task<Package> UploadAsync(HttpClient client, string id, string version)
    {
        var response = await client.PostAsync("/api/Package", Form(Nupkg(id, version), "upload.nupkg"));
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<Package>())!;
    }

    [Fact]
    public async Task UploadStoresTheNupkgInTheRepositoryUnderItsIdAndVersion()
    {
        var client = await server.CreateAdminClientAsync();
        var bytes = Nupkg("Tests.Upload", "1.2.0", "Uploaded by a test");

        var response = await client.PostAsync("/api/Package", Form(bytes, "anything.nupkg"));

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        var package = await response.Content.ReadFromJsonAsync<Package>();
        Assert.Equal(("Tests.Upload", "1.2.0", "Uploaded by a test", "Tests.Upload.1.2.0.nupkg", bytes.Length, "admin"),
            (package!.PackageIdentification, package.Version, package.Description, package.FileName, package.SizeInBytes, package.CreatedBy));
        Assert.Equal(Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(bytes)).ToLowerInvariant(), package.Sha256);
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Repository, "Tests.Upload.1.2.0.nupkg")));
    }

    [Fact]
    public async Task BrowseListsTheLatestVersionOfEachPackage()
    {
        var client = await server.CreateAdminClientAsync();
        var api = await UploadAsync(client, "Tests.Browse.Api", "2.0.0");
        await UploadAsync(client, "Tests.Browse.Web", "1.0.0");
        var web = await UploadAsync(client, "Tests.Browse.Web", "1.1.0");

        var page = await client.GetFromJsonAsync<JsonElement>("/api/Package?pageNumber=1&containsName=Browse");
        Assert.Equal(2, page.GetProperty("totalRecords").GetInt32());
        Assert.Equal(new[] { api.Id, web.Id }, page.GetProperty("data").EnumerateArray().Select(p => p.GetProperty("id").GetInt32()));
        Assert.Contains("Tests.Browse.Web", await client.GetFromJsonAsync<string[]>("/api/Package/identifications"));
        Assert.Equal("1.1.0", (await client.GetFromJsonAsync<Package>($"/api/Package/{web.Id}"))!.Version);
    }

    [Fact]
    public async Task DownloadReturnsTheStoredFile()
    {
        var client = await server.CreateAdminClientAsync();
        var package = await UploadAsync(client, "Tests.Download", "3.0.1");

        var response = await client.GetAsync($"/api/Package/download?id={package.Id}");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("Tests.Download.3.0.1.nupkg", response.Content.Headers.ContentDisposition!.FileName);
        Assert.Equal(package.Sha256, Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(await response.Content.ReadAsByteArrayAsync())).ToLowerInvariant());
    }

    [Fact]
    public async Task DeleteRemovesTheRowAndTheFile()
    {
        var client = await server.CreateAdminClientAsync();
        var package = await UploadAsync(client, "Tests.Delete", "1.0.0");

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/Package?id={package.Id}")).StatusCode);

        Assert.False(File.Exists(Path.Combine(Repository, "Tests.Delete.1.0.0.nupkg")));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Package/{package.Id}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync($"/api/Package?id={package.Id}")).StatusCode);
    }

    [Fact]
    public async Task VersionsOrderNumericallyNotAsText()
    {
        var client = await server.CreateAdminClientAsync();
        foreach (var version in new[] { "1.9.5", "1.10.0", "1.2.0", "0.20.1", "1.2.0.2", "1.2.0.10" })
        {
            await UploadAsync(client, "Tests.Order", version);
        }

        var versions = await client.GetFromJsonAsync<Package[]>("/api/Package/versions?packageIdentification=Tests.Order");
        Assert.Equal(new[] { "1.10.0", "1.9.5", "1.2.0.10", "1.2.0.2", "1.2.0", "0.20.1" }, versions!.Select(p => p.Version));
        var page = await client.GetFromJsonAsync<JsonElement>("/api/Package?pageNumber=1&containsName=Tests.Order");
        Assert.Equal("1.10.0", page.GetProperty("data")[0].GetProperty("version").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/api/Package?pageNumber=0")).StatusCode);
    }

    [Fact]
    public async Task UploadRefusesWhatIsNotANewNupkgAndOverwriteReplacesTheVersion()
    {
        var client = await server.CreateAdminClientAsync();
        var first = await UploadAsync(client, "Tests.Rules", "1.0.0");

        var noFile = await client.PostAsync("/api/Package", new MultipartFormDataContent { { new StringContent("false"), "OverWriteExisting" } });
        Assert.Equal(HttpStatusCode.BadRequest, noFile.StatusCode);
        var text = await client.PostAsync("/api/Package", Form("just text"u8.ToArray(), "notes.txt"));
        Assert.Contains("not in a valid format", await text.Content.ReadAsStringAsync());
        var again = await client.PostAsync("/api/Package", Form(Nupkg("Tests.Rules", "1.0.0"), "again.nupkg"));
        Assert.Contains("overwrite existing", await again.Content.ReadAsStringAsync());

        var rebuilt = Nupkg("Tests.Rules", "1.0.0", "Rebuilt with a longer description");
        var overwrite = await client.PostAsync("/api/Package", Form(rebuilt, "again.nupkg", overwrite: true));
        var replaced = await overwrite.Content.ReadFromJsonAsync<Package>();
        Assert.Equal((first.Id, rebuilt.Length, "Rebuilt with a longer description"), (replaced!.Id, replaced.SizeInBytes, replaced.Description));
        Assert.Equal(rebuilt, await client.GetByteArrayAsync($"/api/Package/download?id={first.Id}"));

        // a valid package that cannot be stored is no format error
        Directory.CreateDirectory(Path.Combine(Repository, "Tests.Rules.2.0.0.nupkg"));
        var unstored = await client.PostAsync("/api/Package", Form(Nupkg("Tests.Rules", "2.0.0"), "x.nupkg"));
        Directory.Delete(Path.Combine(Repository, "Tests.Rules.2.0.0.nupkg"));
        Assert.Equal(HttpStatusCode.InternalServerError, unstored.StatusCode);
    }

    [Fact]
    public async Task UploadNeedsContributorAndBrowsingNeedsAProjectRole()
    {
        var nobody = await UserClients.CreateUserClientAsync(server, "nobody", null);
        var contributor = await UserClients.CreateUserClientAsync(server, "contributor", "ProjectContributor");

        Assert.Equal(HttpStatusCode.Forbidden, (await nobody.GetAsync("/api/Package?pageNumber=1")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await nobody.PostAsync("/api/Package", Form(Nupkg("Tests.Roles", "1.0.0"), "x.nupkg"))).StatusCode);
        var package = await UploadAsync(contributor, "Tests.Roles", "1.0.0");
        Assert.Equal(HttpStatusCode.OK, (await contributor.GetAsync($"/api/Package/download?id={package.Id}")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await nobody.DeleteAsync($"/api/Package?id={package.Id}")).StatusCode);
    }
}

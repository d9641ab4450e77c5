using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using prireNo.Data.Models;
using prireNo.DataProtection;
using prireNo.Models.CertificateLibrary;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Tests;

public class CertificateLibraryTests : IDisposable
{
    private const string Url = "/api/CertificateLibrary";

    private readonly ServerHost server = new("prireno_tests_i9_certificates");

    public void Dispose() => server.Dispose();

    private static byte[] Pfx(string commonName, string password)
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest($"CN={commonName}", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName(commonName);
        request.CertificateExtensions.Add(san.Build());
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        return certificate.Export(X509ContentType.Pfx, password);
    }

    private static MultipartFormDataContent Form(params (string Name, string Value)[] fields)
    {
        var form = new MultipartFormDataContent();
        foreach (var (name, value) in fields)
        {
            form.Add(new StringContent(value), name);
        }
        return form;
    }

    private static MultipartFormDataContent Upload(byte[] pfx, string password, params (string Name, string Value)[] fields)
    {
        var form = Form(fields.Append(("Password", password)).ToArray());
        form.Add(new ByteArrayContent(pfx), "CertificateFile", "site.pfx");
        return form;
    }

    private static async Task<CertificateListItemDto> AddAsync(HttpClient client, MultipartFormDataContent form)
    {
        var response = await client.PostAsync(Url, form);
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<CertificateListItemDto>())!;
    }

    private Task<CertificateListItemDto> SelfSignedAsync(HttpClient client, string commonName) =>
        AddAsync(client, Form(("CreateSelfSigned", "true"), ("CommonName", commonName)));

    [Fact]
    public async Task UploadedPfxIsStoredEncryptedWithItsMetadata()
    {
        var client = await server.CreateAdminClientAsync();
        var pfx = Pfx("shop.example.test", "Pfx-Pass1");

        var added = await AddAsync(client, Upload(pfx, "Pfx-Pass1", ("Name", "Shop"), ("Description", "Shop TLS"), ("AvailableInEnvironments", "Production|Staging")));

        Assert.Equal(("Shop", "CN=shop.example.test", "Production|Staging"), (added.Name, added.Subject, added.AvailableInEnvironments));
        var detail = await client.GetFromJsonAsync<CertificateDetailDto>($"{Url}/{added.Id}");
        Assert.Equal(("Shop TLS", "Pfx", true), (detail!.Description, detail.Metadata!.DataFormat, detail.Metadata.HasPrivateKey));
        Assert.Equal(new[] { "shop.example.test" }, detail.Metadata.RootCertificate.SubjectAlternativeNames);

        using var context = server.Database.CreateContext();
        var payload = JsonSerializer.Deserialize<CertificatePayload>(context.Certificates.Single(c => c.Id == added.Id).Json)!;
        Assert.DoesNotContain("Pfx-Pass1", context.Certificates.Single(c => c.Id == added.Id).Json);
        var masterKey = DataProtectionUtility.DecryptMasterKeyViaDPAPI(server.Services.GetRequiredService<IConfiguration>()["MasterKey"]);
        var encryption = new EncryptionService(Convert.FromBase64String(masterKey));
        var parts = payload.EncryptedCertificate.Split('|');
        Assert.Equal(pfx, Convert.FromBase64String(encryption.Decrypt(parts[0], parts[1])));

        // a PEM whose private key is encrypted opens with the given password
        using var rsa = RSA.Create(2048);
        using var pemCertificate = new CertificateRequest("CN=pem.example.test", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddDays(30));
        var pem = pemCertificate.ExportCertificatePem() + "\n" + rsa.ExportEncryptedPkcs8PrivateKeyPem("Pem-pass1", new PbeParameters(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 1000));
        var fromPem = await AddAsync(client, Form(("CertificateText", pem), ("Password", "Pem-pass1")));
        var pemDetail = await client.GetFromJsonAsync<CertificateDetailDto>($"{Url}/{fromPem.Id}");
        Assert.Equal(("Pem", true), (pemDetail!.Metadata!.DataFormat, pemDetail.Metadata.HasPrivateKey));
    }

    [Fact]
    public async Task SelfSignedCertificateIsGeneratedWithTheRequestedCurveAndValidity()
    {
        var client = await server.CreateAdminClientAsync();

        var added = await AddAsync(client, Form(("CreateSelfSigned", "true"), ("CommonName", "internal.example.test"), ("EllipticCurve", "P-256"), ("ValidityYears", "2")));

        Assert.Equal(("internal.example.test", "CN=internal.example.test"), (added.Name, added.Subject));
        Assert.InRange(added.NotAfter, DateTimeOffset.UtcNow.AddYears(2).AddDays(-1), DateTimeOffset.UtcNow.AddYears(2).AddDays(1));
        using var certificate = X509CertificateLoader.LoadPkcs12(await client.GetByteArrayAsync($"{Url}/{added.Id}/download"), null);
        Assert.Equal(256, certificate.GetECDsaPublicKey()!.KeySize);
        Assert.Equal(X509KeyUsageFlags.DigitalSignature, certificate.Extensions.OfType<X509KeyUsageExtension>().Single().KeyUsages);
        Assert.Equal("CN=\"web, O=Other\"", (await SelfSignedAsync(client, "web, O=Other")).Subject); // separators stay in the common name
    }

    [Fact]
    public async Task BrowseFindsCertificatesBySearchEnvironmentAndExpiry()
    {
        var client = await server.CreateAdminClientAsync();
        using (var context = server.Database.CreateContext())
        {
            context.Environments.Add(new prireNo.Data.Models.Environment { Name = "Production", Json = "{}", Created = DateTimeOffset.UtcNow });
            context.Environments.Add(new prireNo.Data.Models.Environment { Name = "Development", Json = "{}", Created = DateTimeOffset.UtcNow });
            context.SaveChanges();
        }
        var production = server.Database.CreateContext().Environments.Single(e => e.Name == "Production").Id;
        var development = server.Database.CreateContext().Environments.Single(e => e.Name == "Development").Id;
        var shop = await AddAsync(client, Upload(Pfx("shop.example.test", "p"), "p", ("AvailableInEnvironments", "production")));
        var everywhere = await SelfSignedAsync(client, "all.example.test");

        var page = await client.GetFromJsonAsync<JsonElement>($"{Url}?pageNumber=1&searchTerm=shop");
        Assert.Equal(shop.Id, page.GetProperty("data").EnumerateArray().Single().GetProperty("id").GetInt32());
        var inProduction = await client.GetFromJsonAsync<CertificateListItemDto[]>($"{Url}/Available?environmentId={production}");
        Assert.Equal(new[] { everywhere.Id, shop.Id }, inProduction!.Select(c => c.Id));
        var inDevelopment = await client.GetFromJsonAsync<CertificateListItemDto[]>($"{Url}/Available?environmentId={development}");
        Assert.Equal(new[] { everywhere.Id }, inDevelopment!.Select(c => c.Id));
        var expiring = await client.GetFromJsonAsync<CertificateListItemDto[]>($"{Url}/Expiring?withinDays=60");
        Assert.Equal(new[] { shop.Id }, expiring!.Select(c => c.Id));
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"{Url}?pageNumber=0")).StatusCode);
    }

    [Fact]
    public async Task EditChangesNameDescriptionAndEnvironments()
    {
        var client = await server.CreateAdminClientAsync();
        var added = await SelfSignedAsync(client, "edit.example.test");

        var response = await client.PutAsJsonAsync($"{Url}/{added.Id}", new CertificateUpdateModel { Name = "Edited", Description = "Now described", AvailableInEnvironments = "Staging" });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var detail = await client.GetFromJsonAsync<CertificateDetailDto>($"{Url}/{added.Id}");
        Assert.Equal(("Edited", "Now described", "Staging"), (detail!.Name, detail.Description, detail.AvailableInEnvironments));
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync($"{Url}/{added.Id}", new CertificateUpdateModel { Name = " " })).StatusCode);
    }

    [Fact]
    public async Task ArchiveHidesACertificateUntilItIsUnarchived()
    {
        var client = await server.CreateAdminClientAsync();
        var added = await SelfSignedAsync(client, "archive.example.test");

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsync($"{Url}/{added.Id}/archive", null)).StatusCode);
        Assert.Empty(await client.GetFromJsonAsync<CertificateListItemDto[]>($"{Url}/Available") ?? []);
        var all = await client.GetFromJsonAsync<JsonElement>($"{Url}?pageNumber=1&includeArchived=true");
        Assert.NotEqual(JsonValueKind.Null, all.GetProperty("data")[0].GetProperty("archivedOn").ValueKind);
        Assert.Equal(0, (await client.GetFromJsonAsync<JsonElement>($"{Url}?pageNumber=1")).GetProperty("totalRecords").GetInt32());

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsync($"{Url}/{added.Id}/unarchive", null)).StatusCode);
        Assert.Single(await client.GetFromJsonAsync<CertificateListItemDto[]>($"{Url}/Available") ?? []);
    }

    [Fact]
    public async Task DownloadReturnsTheOriginalBytesInTheirFormat()
    {
        var client = await server.CreateAdminClientAsync();
        var pfx = Pfx("download.example.test", "secret");
        var added = await AddAsync(client, Upload(pfx, "secret", ("Name", "Download me")));

        var response = await client.GetAsync($"{Url}/{added.Id}/download");

        Assert.Equal(("application/x-pkcs12", "Download me.pfx"), (response.Content.Headers.ContentType!.MediaType, response.Content.Headers.ContentDisposition!.FileName?.Trim('"')));
        Assert.Equal(pfx, await response.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task DeleteRemovesTheCertificateAndAuditsIt()
    {
        var client = await server.CreateAdminClientAsync();
        var added = await SelfSignedAsync(client, "delete.example.test");

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"{Url}/{added.Id}")).StatusCode);

        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/{added.Id}")).StatusCode);
        using var context = server.Database.CreateContext();
        Assert.Equal(new[] { "Created", "Deleted" }, context.AuditLog.Where(a => a.EntityType == "Certificate").OrderBy(a => a.Id).Select(a => a.Action));
    }

    [Fact]
    public async Task AddRefusesMissingOrConflictingSourcesAndUnreadableCertificates()
    {
        var client = await server.CreateAdminClientAsync();

        async Task<string> Refused(MultipartFormDataContent form)
        {
            var response = await client.PostAsync(Url, form);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            return await response.Content.ReadAsStringAsync();
        }

        Assert.Contains("Provide a certificate file", await Refused(Form(("Name", "nothing"))));
        Assert.Contains("only one of", await Refused(Upload(Pfx("a.test", "p"), "p", ("CreateSelfSigned", "true"))));
        Assert.Contains("CommonName is required", await Refused(Form(("CreateSelfSigned", "true"))));
        Assert.Contains("could not be loaded", await Refused(Upload(Pfx("a.test", "right"), "wrong")));
        Assert.Contains("could not be loaded", await Refused(Form(("CertificateText", "neither PEM nor base64!"))));
        Assert.Contains("ValidityYears", await Refused(Form(("CreateSelfSigned", "true"), ("CommonName", "a.test"), ("ValidityYears", "101"))));
        using var context = server.Database.CreateContext();
        Assert.Empty(context.Certificates);
    }

    [Fact]
    public async Task UnknownCertificatesAnswer404AndChangesNeedAManager()
    {
        var client = await server.CreateAdminClientAsync();
        var viewer = await UserClients.CreateUserClientAsync(server, "viewer", "ProjectViewer");
        var added = await SelfSignedAsync(client, "roles.example.test");

        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync($"{Url}/999", new CertificateUpdateModel { Name = "x" })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsync($"{Url}/999/archive", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Url}/999/download")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"{Url}/999")).StatusCode);

        Assert.Equal(HttpStatusCode.OK, (await viewer.GetAsync($"{Url}/{added.Id}")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.GetAsync($"{Url}/{added.Id}/download")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PostAsync(Url, Form(("CreateSelfSigned", "true"), ("CommonName", "v.test")))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.DeleteAsync($"{Url}/{added.Id}")).StatusCode);
    }
}

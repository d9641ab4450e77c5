// Stand-in for System.DirectoryServices.AccountManagement (Active Directory / the local SAM), which exists on Windows only.
// Same-named types with just the members DirectoryAuthenticationService calls. The directory is a JSON file named by the
// setting DirectorySettings:DirectoryFile (PrincipalContext.DirectoryFile), holding
//   { "users": [ { "name", "passwordSha256" (hex), "displayName", "email", "groups": [ ... ] } ] }.
// A missing or unreadable file stands for an unreachable domain controller (PrincipalServerDownException).
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace System.DirectoryServices.AccountManagement;

public enum ContextType { Machine = 0, Domain = 1 }

public enum ContextOptions { SimpleBind = 2 }

public class PrincipalServerDownException : Exception
{
    public PrincipalServerDownException(string message) : base(message) { }
}

public sealed class PrincipalContext : IDisposable
{
    public static string? DirectoryFile { get; set; }

    public PrincipalContext(ContextType contextType) { }

    public PrincipalContext(ContextType contextType, string? name, string? container, ContextOptions options, string? userName, string? password) { }

    public bool ValidateCredentials(string userName, string password) =>
        Find(userName) is { } user && string.Equals(user.PasswordSha256,
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? ""))), StringComparison.OrdinalIgnoreCase);

    public bool ValidateCredentials(string userName, string password, ContextOptions options) => ValidateCredentials(userName, password);

    internal DirectoryUser? Find(string userName)
    {
        try
        {
            var directory = JsonSerializer.Deserialize<DirectoryFileContent>(File.ReadAllText(DirectoryFile!), new JsonSerializerOptions(JsonSerializerDefaults.Web));
            return directory?.Users.FirstOrDefault(u => string.Equals(u.Name, userName, StringComparison.OrdinalIgnoreCase));
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException or ArgumentException)
        {
            throw new PrincipalServerDownException("The directory file '" + DirectoryFile + "' cannot be read: " + e.Message);
        }
    }

    public void Dispose() { }

    internal sealed class DirectoryFileContent
    {
        public List<DirectoryUser> Users { get; set; } = new();
    }

    internal sealed class DirectoryUser
    {
        public string Name { get; set; } = "";
        public string PasswordSha256 { get; set; } = "";
        public string? DisplayName { get; set; }
        public string? Email { get; set; }
        public List<string> Groups { get; set; } = new();
    }
}

public class Principal : IDisposable
{
    public string? Name { get; internal set; }

    public void Dispose() { }
}

public sealed class UserPrincipal : Principal
{
    private List<string> groups = new();

    public string? SamAccountName { get; private set; }
    public string? DisplayName { get; private set; }
    public string? EmailAddress { get; private set; }

    public static UserPrincipal? FindByIdentity(PrincipalContext context, string identityValue) =>
        context.Find(identityValue) is { } user
            ? new UserPrincipal { Name = user.Name, SamAccountName = user.Name, DisplayName = user.DisplayName, EmailAddress = user.Email, groups = user.Groups }
            : null;

    public PrincipalSearchResult<Principal> GetAuthorizationGroups() => new(groups.Select(g => new Principal { Name = g }).ToList());
}

public sealed class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
{
    private readonly List<T> items;

    internal PrincipalSearchResult(List<T> items) => this.items = items;

    public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose() { }
}

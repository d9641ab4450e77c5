namespace prireNo.Services.Authorization;

/// <summary>
/// The roles a team can hold, by scope, and which lesser roles each one includes.
/// </summary>
public static class PermissionRole
{
    public static readonly IReadOnlyCollection<string> AllSystem = new[] { "SystemAdministrator", "SystemManager" };
    public static readonly IReadOnlyCollection<string> AllProject = new[] { "ProjectViewer", "ProjectContributor", "ProjectDeployer", "ProjectLead" };
    public static readonly IReadOnlyCollection<string> AllEnvironment = new[] { "EnvironmentViewer", "EnvironmentManager" };
    public static readonly IReadOnlyCollection<string> AllLibrary = new[] { "LibraryVariableSetEditor" };
    public static readonly IReadOnlyCollection<string> All = AllSystem.Concat(AllProject).Concat(AllEnvironment).Concat(AllLibrary).ToArray();

    public static readonly IReadOnlyDictionary<string, string[]> Includes = new Dictionary<string, string[]>
    {
        ["SystemAdministrator"] = new[] { "SystemManager" },
        ["ProjectLead"] = new[] { "ProjectDeployer" },
        ["ProjectDeployer"] = new[] { "ProjectContributor" },
        ["ProjectContributor"] = new[] { "ProjectViewer" },
        ["EnvironmentManager"] = new[] { "EnvironmentViewer" }
    };
}

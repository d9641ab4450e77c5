using prireNo.Models.Release;

namespace prireNo.Models;

/// <summary>
/// Typed payload carried with a deployment task.
/// </summary>
public class TemplateVariableContext
{
    public int ProjectId { get; set; }

    // Project
    public string ProjectName { get; set; } = "";
    /// <summary>
    /// No initializer, so this may be null, unlike the neighbouring strings that default to "".
    /// </summary>
    public string ProjectDescription { get; set; }

    // Release
    public string ReleaseVersion { get; set; } = "";
    /// <summary>
    /// May be null, unlike ReleaseVersion and ReleaseCreatedBy.
    /// </summary>
    public string ReleaseNotes { get; set; }
    public DateTimeOffset ReleaseCreated { get; set; }
    public string ReleaseCreatedBy { get; set; } = "";
    // Packages used in this release.
    public List<SelectedPackage> ReleasePackages { get; set; } = new();

    // Environment
    public int EnvironmentId { get; set; }
    public string EnvironmentName { get; set; } = "";
    /// <summary>
    /// May be null, unlike EnvironmentName.
    /// </summary>
    public string EnvironmentDescription { get; set; }

    // Deployment
    public int DeploymentId { get; set; }
    public DateTimeOffset DeploymentCreated { get; set; }
    public string DeploymentCreatedBy { get; set; } = "";

    // Task
    public int TaskId { get; set; }
    public string TaskName { get; set; } = "";
    public string TaskState { get; set; } = "";
    /// <summary>
    /// The only nullable timestamp in this payload.
    /// </summary>
    public DateTimeOffset? TaskStarted { get; set; }

    // Step
    public string StepName { get; set; } = "";
    public string StepId { get; set; } = "";

    // Runtime flow state
    public bool PreviousStepSucceeded { get; set; }

    /// <summary>
    /// The default comparer is ordinal and case-sensitive, matching SensitiveVariableNames below.
    /// </summary>
    public Dictionary<string, string> ProjectVariables { get; set; } = new();

    // Names of project variables whose value is sensitive.
    public HashSet<string> SensitiveVariableNames { get; set; } = new(StringComparer.Ordinal);
}

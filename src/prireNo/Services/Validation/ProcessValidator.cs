using prireNo.Models.Process;

namespace prireNo.Services.Validation;

/// <summary>
/// Checks a deployment process before it is stored.
/// </summary>
public static class ProcessValidator
{
    /// <summary>Longest timeout an action may set; the agent calls are clamped to the same bound.</summary>
    public const int MaxTimeoutSeconds = 3600;

    /// <summary>
    /// Returns one message for each action timeout outside 0 (the default) to <see cref="MaxTimeoutSeconds"/> seconds.
    /// </summary>
    public static List<string> ValidateTimeouts(ProjectProcess process)
    {
        var errors = new List<string>();
        foreach (var step in process?.Steps ?? new List<Step>())
        {
            foreach (var action in step?.StepActions ?? new List<StepAction>())
            {
                if (action?.Properties == null) continue;
                Check(errors, step, action, "IIS", action.Properties.ActionIisTimeoutSeconds);
                Check(errors, step, action, "script", action.Properties.ActionScriptTimeoutSeconds);
                Check(errors, step, action, "HTTP", action.Properties.ActionHttpTimeoutSeconds);
            }
        }
        return errors;
    }

    private static void Check(List<string> errors, Step step, StepAction action, string kind, int seconds)
    {
        if (seconds < 0 || seconds > MaxTimeoutSeconds)
        {
            errors.Add($"Step '{step.Name}', action '{action.Name}': the {kind} timeout must be between 1 and {MaxTimeoutSeconds} seconds (0 for the default).");
        }
    }
}

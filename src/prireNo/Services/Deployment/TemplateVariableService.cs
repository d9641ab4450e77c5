using System.Globalization;
using System.Text.RegularExpressions;
using prireNo.Interfaces;
using prireNo.Models;

namespace prireNo.Services.Deployment;

/// <summary>
/// Replaces <c>#{Name}</c> references with project variables and the standard variables of a <see cref="TemplateVariableContext"/>.
/// </summary>
public class TemplateVariableService : ITemplateVariableService
{
    private static readonly Regex ReferencePattern = new(@"#\{([^}]+)\}", RegexOptions.Compiled);
    private static readonly Regex SimpleName = new(@"^[A-Za-z0-9_]+$", RegexOptions.Compiled);

    private static readonly System.Reflection.PropertyInfo[] StandardProperties = typeof(TemplateVariableContext).GetProperties()
        .Where(x => x.PropertyType.IsPrimitive || x.PropertyType == typeof(string) || x.PropertyType == typeof(DateTimeOffset) || x.PropertyType == typeof(DateTimeOffset?))
        .ToArray();

    /// <summary>
    /// Replaces every known reference in the template; unknown references stay as they are.
    /// </summary>
    public string SubstituteVariables(string template, TemplateVariableContext context)
    {
        if (string.IsNullOrEmpty(template))
        {
            return template ?? "";
        }

        var values = GetValues(context);
        return ReferencePattern.Replace(template, m => values.TryGetValue(m.Groups[1].Value, out var value) ? value : m.Value);
    }

    /// <summary>
    /// Like <see cref="SubstituteVariables"/>, but sensitive variables become <c>$env:Name</c> references; the returned
    /// dictionary holds the standard variables and the sensitive values, to be set as the script's environment variables.
    /// </summary>
    public (string processedScript, Dictionary<string, string> standardVariablesForScripts) SubstituteVariablesForScript(string template, TemplateVariableContext context)
    {
        var environment = GetStandardVariables(context);
        var sensitive = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var name in context.SensitiveVariableNames ?? new HashSet<string>())
        {
            var projectValue = FindProjectVariable(context, name);
            if (projectValue is not null)
            {
                sensitive[name] = name;
                environment[name] = projectValue;
            }
        }

        var values = GetValues(context);
        var script = string.IsNullOrEmpty(template)
            ? template ?? ""
            : ReferencePattern.Replace(template, m =>
            {
                var name = m.Groups[1].Value;
                if (sensitive.TryGetValue(name, out var environmentName))
                {
                    return SimpleName.IsMatch(environmentName) ? $"$env:{environmentName}" : $"${{env:{environmentName}}}";
                }

                return values.TryGetValue(name, out var value) ? value : m.Value;
            });
        return (script, environment);
    }

    private static Dictionary<string, string> GetValues(TemplateVariableContext context)
    {
        var values = new Dictionary<string, string>(GetStandardVariables(context), StringComparer.OrdinalIgnoreCase);
        foreach (var variable in context.ProjectVariables ?? new Dictionary<string, string>())
        {
            values[variable.Key] = variable.Value ?? "";
        }

        return values;
    }

    private static Dictionary<string, string> GetStandardVariables(TemplateVariableContext context)
    {
        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var property in StandardProperties)
        {
            values[property.Name] = property.GetValue(context) switch
            {
                null => "",
                DateTimeOffset date => date.ToString("o", CultureInfo.InvariantCulture),
                var value => Convert.ToString(value, CultureInfo.InvariantCulture) ?? ""
            };
        }

        return values;
    }

    private static string? FindProjectVariable(TemplateVariableContext context, string name)
    {
        if (context.ProjectVariables is null)
        {
            return null;
        }

        if (context.ProjectVariables.TryGetValue(name, out var exact))
        {
            return exact ?? "";
        }

        return context.ProjectVariables.FirstOrDefault(x => string.Equals(x.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
    }
}

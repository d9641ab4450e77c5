using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;
using prireNo.Models.Variables;

namespace prireNo.Services.Deployment.Variables;

/// <summary>
/// Merges a project's variables for a release snapshot: its linked library variable sets in link order, then the
/// project's own variables, a later set replacing a variable of the same name. Values stay as stored (sensitive
/// ones encrypted); environment scoping is left to whoever deploys the snapshot.
/// </summary>
public class ReleaseVariableSnapshotBuilder : IReleaseVariableSnapshotBuilder
{
    private readonly pelvariaContext _context;

    public ReleaseVariableSnapshotBuilder(pelvariaContext context)
    {
        _context = context;
    }

    public async Task<string> BuildAsync(int projectId, CancellationToken cancellationToken = default)
    {
        var librarySetIds = await _context.ProjectLibraryVariableSetLinks
            .AsNoTracking()
            .Where(l => l.ProjectId == projectId)
            .OrderBy(l => l.SortOrder)
            .Select(l => l.LibraryVariableSetId)
            .ToListAsync(cancellationToken);

        var buckets = await _context.Variables
            .AsNoTracking()
            .Where(v => (v.SetType == "Library" && librarySetIds.Contains(v.OwnedBy))
                || (v.SetType == "Project" && v.OwnedBy == projectId))
            .ToListAsync(cancellationToken);

        var ordered = librarySetIds
            .Select(id => buckets.FirstOrDefault(b => b.SetType == "Library" && b.OwnedBy == id))
            .Append(buckets.FirstOrDefault(b => b.SetType == "Project"));

        var merged = new Dictionary<string, VariableModel>(StringComparer.OrdinalIgnoreCase);
        foreach (var bucket in ordered.Where(b => b != null))
        {
            foreach (var variable in SafeDeserialize(bucket!.Json)?.Variables ?? new List<VariableModel>())
            {
                if (string.IsNullOrWhiteSpace(variable.Name)) continue;
                merged[variable.Name] = variable;
            }
        }

        return JsonSerializer.Serialize(new ProjectVariables
        {
            Variables = merged.Values.OrderBy(v => v.Name, StringComparer.OrdinalIgnoreCase).ToList()
        });
    }

    private static ProjectVariables? SafeDeserialize(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return null;
        try
        {
            return JsonSerializer.Deserialize<ProjectVariables>(json);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}

namespace prireNo.Services.Deployment.Variables;

/// <summary>
/// Builds a snapshot of variables resolved for a specific release.
/// </summary>
public interface IReleaseVariableSnapshotBuilder
{
    /// <summary>
    /// Resolves the variables for a project.
    /// </summary>
    /// <param name="projectId">The project ID to resolve variables for.</param>
    /// <param name="cancellationToken">Cancellation token for async operations.</param>
    /// <returns>Serialized resolved variables.</returns>
    Task<string> BuildAsync(int projectId, CancellationToken cancellationToken = default);
}

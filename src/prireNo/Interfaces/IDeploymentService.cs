/*
 * Contract for running a deployment task by id, with optional cancellation.
 */
namespace prireNo.Interfaces
{
    public interface IDeploymentService
    {
        Task TryExecuteDeployment(int deploymentTaskId, CancellationToken cancellationToken = default);
    }
}

/*
 * Groups the project, release and environment ids as three integer properties.
 */
namespace prireNo.Models.Deployment
{
    public class DeploymentModel
    {
        public int ProjectId { get; set; }
        public int ReleaseId { get; set; }
        public int EnvironmentId { get; set; }
    }
}

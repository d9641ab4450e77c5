using prireNo.Data.Models;
using prireNo.Models.Process;

namespace prireNo.Interfaces
{
    public interface IAgentService
    {
        /// <summary>
        /// Uploads a deployment package to the target agent.
        /// </summary>
        Task<PackageUploadResponse> UploadPackage(string targetHostname, int targetPort, string targetThumbprint, string packageFileName, string packageFilePath, int deploymentId, string releaseVersion, string projectName);
        
        /// <summary>
        /// Extracts (decompresses) a previously uploaded deployment package on the target agent.
        /// </summary>
        /// <param name="targetHostname">Target agent hostname</param>
        /// <param name="targetPort">Target agent port</param>
        /// <param name="targetThumbprint">Target agent thumbprint</param>
        /// <param name="package">Package to extract</param>
        /// <param name="deploymentId">Deployment ID for tracking</param>
        /// <param name="releaseVersion">Release version for tracking</param>
        /// <param name="projectName">Project name for tracking</param>
        /// <returns>Extraction response</returns>
        Task<PackageExtractResponse> ExtractPackage(string targetHostname, int targetPort, string targetThumbprint, Package package, int deploymentId, string releaseVersion, string projectName);
        
        /// <summary>
        /// Substitutes variables in deployment files based on the variable set and decryption key.
        /// </summary>
        /// <param name="targetHostname">Target agent hostname</param>
        /// <param name="targetPort">Target agent port</param>
        /// <param name="targetThumbprint">Target agent thumbprint</param>
        /// <param name="variablesSnapshot">Snapshot of variables configured for deployment</param>
        /// <param name="package">Package containing files to process</param>
        /// <param name="step">Variable substitution step configuration</param>
        /// <param name="decryptionKey">Key used to decrypt encrypted variables</param>
        /// <param name="environment">Target environment for the deployment</param>
        /// <param name="deploymentId">Deployment ID for tracking</param>
        /// <param name="releaseVersion">Release version for tracking</param>
        /// <param name="projectName">Project name for tracking</param>
        /// <returns>Result of variable substitution operation</returns>
        Task<VariableSubstitutionResponse> SubstituteVariables(string targetHostname, int targetPort, string targetThumbprint, string variablesSnapshot, Package package, Step step, string decryptionKey, prireNo.Data.Models.Environment environment, int deploymentId, string releaseVersion, string projectName);
        
        /// <summary>
        /// Configures IIS properties for a deployment package.
        /// </summary>
        /// <param name="targetHostname">Target agent hostname</param>
        /// <param name="targetPort">Target agent port</param>
        /// <param name="targetThumbprint">Target agent thumbprint</param>
        /// <param name="package">Package containing IIS content</param>
        /// <param name="actionProperties">Action properties for IIS configuration</param>
        /// <param name="deploymentId">Deployment ID for tracking</param>
        /// <param name="releaseVersion">Release version for tracking</param>
        /// <param name="projectName">Project name for tracking</param>
        /// <returns>Result of IIS configuration</returns>
        Task<SetIISPropertiesResponse> SetIISProperties(string targetHostname, int targetPort, string targetThumbprint, Package package, ActionProperties actionProperties, int deploymentId, string releaseVersion, string projectName, int timeoutSecondsPerPhase);
        
        /// <summary>
        /// Installs a PFX certificate to a target machine's certificate store.
        /// </summary>
        /// <param name="targetHostname">Target agent hostname</param>
        /// <param name="targetPort">Target agent port</param>
        /// <param name="targetThumbprint">Target agent thumbprint</param>
        /// <param name="certificateData">The PFX certificate data as byte array</param>
        /// <param name="certificatePassword">The password for the PFX certificate</param>
        /// <param name="certificateFormat">The format of the certificate (e.g., "Pkcs12")</param>
        /// <param name="deploymentId">Deployment ID for tracking</param>
        /// <param name="releaseVersion">Release version for tracking</param>
        /// <param name="projectName">Project name for tracking</param>
        /// <returns>Result of certificate installation</returns>
        Task<InstallCertificateResponse> InstallCertificate(string targetHostname, int targetPort, string targetThumbprint, byte[] certificateData, string certificatePassword, string certificateFormat, int deploymentId, string releaseVersion, string projectName);
        
        /// <summary>
        /// Executes a PowerShell script on the target machine.
        /// </summary>
        /// <param name="targetHostname">Target agent hostname</param>
        /// <param name="targetPort">Target agent port</param>
        /// <param name="targetThumbprint">Target agent thumbprint</param>
        /// <param name="scriptBody">The PowerShell script content</param>
        /// <param name="sensitiveEnvVars">Sensitive variables as environment variables</param>
        /// <param name="deploymentId">Deployment ID for tracking</param>
        /// <param name="releaseVersion">Release version for tracking</param>
        /// <param name="projectName">Project name for tracking</param>
        /// <param name="timeoutSeconds">Script execution timeout in seconds</param>
        /// <returns>Result of PowerShell execution</returns>
        Task<ExecutePowerShellScriptResponse> ExecutePowerShellScript(string targetHostname, int targetPort, string targetThumbprint, string scriptBody, IReadOnlyDictionary<string, string> sensitiveEnvVars, int deploymentId, string releaseVersion, string projectName, int timeoutSeconds);
        
        /// <summary>
        /// Transforms configuration files on the target machine after deployment.
        /// </summary>
        /// <param name="targetHostname">Target agent hostname</param>
        /// <param name="targetPort">Target agent port</param>
        /// <param name="targetThumbprint">Target agent thumbprint</param>
        /// <param name="environmentName">Target environment name</param>
        /// <param name="autoRunTransforms">Whether to auto-run XML transforms matching environment</param>
        /// <param name="additionalTransforms">Custom transform definitions</param>
        /// <param name="package">Package containing deployed files</param>
        /// <param name="deploymentId">Deployment ID for tracking</param>
        /// <param name="releaseVersion">Release version for tracking</param>
        /// <param name="projectName">Project name for tracking</param>
        /// <returns>Result of configuration transform operation</returns>
        Task<ConfigTransformResponse> TransformConfigurationFiles(string targetHostname, int targetPort, string targetThumbprint, string environmentName, bool autoRunTransforms, string additionalTransforms, Package package, int deploymentId, string releaseVersion, string projectName);
        
        /// <summary>
        /// Executes an HTTP request against a target URL from the agent machine.
        /// </summary>
        /// <param name="targetHostname">Target agent hostname</param>
        /// <param name="targetPort">Target agent port</param>
        /// <param name="targetThumbprint">Target agent thumbprint</param>
        /// <param name="resolvedProperties">Action properties with variable substitution already applied</param>
        /// <param name="deploymentId">Deployment ID for tracking</param>
        /// <param name="releaseVersion">Release version for tracking</param>
        /// <param name="projectName">Project name for tracking</param>
        /// <returns>Result of HTTP request execution</returns>
        Task<ExecuteHttpRequestResponse> ExecuteHttpRequest(string targetHostname, int targetPort, string targetThumbprint, ActionProperties resolvedProperties, int deploymentId, string releaseVersion, string projectName);
    }
}

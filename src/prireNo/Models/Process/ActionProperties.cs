
/*
 * Holds the settings of one process action as a flat set of nullable strings, booleans and
 * integers. The settings are grouped by prefix into IIS website, package, script, manual
 * intervention, email and HTTP request settings, plus where the action runs and its target batch
 * size. Clone gives an independent copy, because every property is a value type or an immutable
 * string.
 */
namespace prireNo.Models.Process;

public class ActionProperties
{
    public string? ActionIisWebSiteDeploymentType { get; set; }
    public string? ActionIisWebSiteCreateOrUpdateWebSite { get; set; }
    public string? ActionIisWebSiteBindings { get; set; }
    /// <summary>
    /// Several boolean switches sit beside a nullable string of the same name ending in Variable.
    /// This class keeps both side by side and never relates one to the other.
    /// </summary>
    public bool ActionIisWebSiteEnableAnonymousAuthentication { get; set; }
    public string? ActionIisWebSiteEnableAnonymousAuthenticationVariable { get; set; }
    public bool ActionIisWebSiteEnableBasicAuthentication { get; set; }
    public string? ActionIisWebSiteEnableBasicAuthenticationVariable { get; set; }
    public bool ActionIisWebSiteEnableWindowsAuthentication { get; set; }
    public string? ActionIisWebSiteEnableWindowsAuthenticationVariable { get; set; }
    public string? ActionIisWebSiteWebRootType { get; set; }
    public bool ActionIisWebSiteStartApplicationPool { get; set; }
    public bool ActionIisWebSiteStartWebSite { get; set; }
    public string? ActionIisWebSiteStartWebSiteVariable { get; set; }
    public string? ActionIisWebSiteWebSiteName { get; set; }
    public string? ActionIisWebSiteApplicationPoolName { get; set; }
    public string? ActionIisWebSiteApplicationPoolFrameworkVersion { get; set; }
    public string? ActionIisWebSiteApplicationPoolIdentityType { get; set; }
    public string? ActionIisWebSiteWebApplicationApplicationPoolName { get; set; }
    public string? ActionIisWebSiteWebApplicationApplicationPoolFrameworkVersion { get; set; }
    public string? ActionIisWebSiteWebApplicationApplicationPoolIdentityType { get; set; }
    public string? ActionIisWebSiteWebApplicationParentWebsiteName { get; set; }
    public string? ActionIisWebSiteWebApplicationVirtualPath { get; set; }
    public string? ActionIisWebSiteVirtualDirectoryParentWebsiteName { get; set; }
    public string? ActionIisWebSiteVirtualDirectoryVirtualPath { get; set; }
    /// <summary>
    /// Integer settings such as this timeout and the batch size default to 0 when never set, and
    /// nothing here checks their range.
    /// </summary>
    public int ActionIisTimeoutSeconds { get; set; }
    // Certificate to bind on Https bindings. Null = no cert.
    public int? ActionIisWebSiteCertificateId { get; set; }
    public bool ActionPackageAutomaticallyRunConfigurationTransformationFiles { get; set; }
    public string? ActionPackageAutomaticallyRunConfigurationTransformationFilesVariable { get; set; }
    public bool ActionPackageAutomaticallyUpdateAppSettingsAndConnectionStrings { get; set; }
    public string? ActionPackagePackageId { get; set; }
    public string? ActionPackageAdditionalTransforms { get; set; }
    public string? ActionPackageSubstituteVariablesInFiles { get; set; }
    public string? ActionScriptScriptSource { get; set; }
    public string? ActionScriptSyntax { get; set; }
    public string? ActionScriptScriptBody { get; set; }
    public int ActionScriptTimeoutSeconds { get; set; }
    public string? ActionManualBlockConcurrentDeployments { get; set; }
    public string? ActionManualInterventionInstructions { get; set; }
    public string? ActionEmailRecipient { get; set; }
    public string? ActionEmailSubject { get; set; }
    public string? ActionEmailBody { get; set; }
    public string? ActionEmailCc { get; set; }
    public string? ActionEmailPriority { get; set; }
    // http.request
    public string? ActionHttpUrl { get; set; }
    public string? ActionHttpMethod { get; set; }
    /// <summary>
    /// Headers, expected status codes and the other multi-value HTTP settings are each held as a
    /// single string, and this class imposes no format on them.
    /// </summary>
    public string? ActionHttpHeaders { get; set; }
    public string? ActionHttpBody { get; set; }
    public string? ActionHttpAuthType { get; set; }
    public string? ActionHttpAuthUsername { get; set; }
    /// <summary>
    /// The auth secret is an ordinary string property, so it travels in plain form wherever this
    /// object or its Clone goes.
    /// </summary>
    public string? ActionHttpAuthSecret { get; set; }
    public int ActionHttpTimeoutSeconds { get; set; }
    public string? ActionHttpExpectedStatusCodes { get; set; }
    public bool ActionHttpFailOnNonSuccess { get; set; }
    public bool ActionHttpCaptureResponseBody { get; set; }
    public bool ActionHttpLogRequestBody { get; set; }
    // Where the action runs.
    public string? ActionExecutionLocation { get; set; }

    public int ActionTargetBatchSize { get; set; }

    /// <summary>
    /// MemberwiseClone copies every field, and all of them are value types or strings, so changing
    /// a property on the copy leaves the original untouched.
    /// </summary>
    public ActionProperties Clone()
    {
        return (ActionProperties)MemberwiseClone();
    }
}

/*
 * Describes project variables, where each variable has several values. Each value is marked as
 * sensitive or as a certificate reference, and can be scoped to environment ids.
 */
namespace prireNo.Models.Variables;

public class ProjectVariables
{
    public List<VariableModel>? Variables { get; set; }
}

public class VariableModel
{
    public string? Id { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? Type { get; set; }
    public List<VariableValueModel>? Values { get; set; }
}

public class VariableValueModel
{
    public string? Id { get; set; }
    public string? Value { get; set; }
    public bool IsSensitive { get; set; }
    public VariableScope? Scope { get; set; }

    public bool IsCertificate { get; set; }
    public int? CertificateId { get; set; }
    public string? CertificateName { get; set; }
}

public class VariableScope
{
    /// <summary>
    /// Environment is a list of integer ids, not environment objects.
    /// </summary>
    public List<int>? Environment { get; set; }
}

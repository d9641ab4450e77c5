namespace prireNo.Models.Variables;

/// <summary>A variable name available to a project, with the set that supplies it.</summary>
public class EffectiveVariableNameDto
{
    public string Name { get; set; } = string.Empty;
    /// <summary>"Project", or the name of the library variable set.</summary>
    public string Source { get; set; } = string.Empty;
    public int? LibraryVariableSetId { get; set; }
    public bool IsSensitive { get; set; }
}

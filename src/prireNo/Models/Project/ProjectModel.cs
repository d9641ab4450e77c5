/*
 * Binds a project form, including an optional uploaded logo, with validation that limits the name
 * and description to 50 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace prireNo.Models.Project;

public class ProjectModel
{
    public int Id { get; set; }

    [Required(ErrorMessage = "Project name is required.")]
    [MaxLength(50, ErrorMessage = "Project name should be at most 50 characters long.")]
    public string? Name { get; set; }

    [MaxLength(50, ErrorMessage = "Project description should be at most 50 characters long.")]
    public string? Description { get; set; }

    public int ProjectGroupId { get; set; }

    [Required(ErrorMessage = "A progression must be selected.")]
    public int ProgressionId { get; set; }

    /// <summary>
    /// LogoFile stays null when no file is posted, and UseDefaultLogo is a separate flag, so both
    /// can be set at once.
    /// </summary>
    public IFormFile? LogoFile { get; set; }

    public bool UseDefaultLogo { get; set; }
}

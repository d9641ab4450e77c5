using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace prireNo.Data.Models
{
    /// <summary>
    /// Represents a configuration variable associate with a project, file or reusable variable set
    /// </summary>
    [Table("Variable")]
    public class Variable
    {
        /// <summary>
        /// Gets or sets the unique identifier for the entity.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the entity that owns this object.
        /// </summary>
        public int OwnedBy { get; set; } = 0;

        /// <summary>
        /// Gets or sets the category of configuration that this variable belongs to.
        /// </summary>
        [Required]
        [MaxLength(50)]
        public string SetType { get; set; } = string.Empty;

        /// <summary>
        /// The JSON representation of the configuration variable
        /// </summary>
        [Required]
        [Column("JSON")]
        public string Json { get; set; } = string.Empty;
           
    }
}

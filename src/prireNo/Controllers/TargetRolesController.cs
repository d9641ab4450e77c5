namespace prireNo.Controllers
{
    using System.Collections.Generic;
    using System.Linq;
    using prireNo.Data.Models;
    using prireNo.Models;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// API controller to get list of roles.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class TargetRolesController : ControllerBase
    {
        private readonly ILogger<TargetRolesController> _logger;
        private readonly IHttpContextAccessor _contextAccessor;
        private readonly pelvariaContext _context;

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetRolesController"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="contextAccessor">The HTTP context accessor.</param>
        /// <param name="context">The database context.</param>
        public TargetRolesController(
            ILogger<TargetRolesController> logger,
            Microsoft.AspNetCore.Http.IHttpContextAccessor contextAccessor,
            pelvariaContext context)
        {
            this._logger = logger;
            this._contextAccessor = contextAccessor;
            this._context = context;
        }

        /// <summary>
        /// Gets all roles.
        /// </summary>
        /// <returns>List of roles.</returns>
        [HttpGet]
        [ProducesResponseType(200)]
        public IEnumerable<TargetRole> GetAll()
        {
            var targets = this._context.Targets.ToList();
            var targetRoles = new List<TargetRole>();
            foreach (Target target in targets)
            {
                var roles = target.Roles.Split('|');
                foreach (var role in roles)
                {
                    var existingRole = targetRoles.FirstOrDefault(x => x.Name == role);
                    if (existingRole == null)
                        targetRoles.Add(new TargetRole() {Name = role});
                }
            }
            return targetRoles.OrderBy(x => x.Name);
        }
    }
}

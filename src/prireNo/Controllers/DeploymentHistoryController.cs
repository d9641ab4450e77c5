/*
 * Serves read-only HTTP endpoints for deployment history records stored through the Entity
 * Framework context. Each endpoint reads the caller's id from the NameIdentifier claim and asks
 * the permission service whether that caller may view the relevant project, returning 403 when the
 * claim is absent or the check fails. The endpoints that look up a specific record or deployment
 * load it first, since the project id used in the check comes from that row. A missing row
 * therefore yields 404 or 400 before any permission check runs.
 */
using prireNo.Data.Models;
using prireNo.Services.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Security.Claims;

namespace prireNo.Controllers
{
	[ApiController]
	[Route("api/[controller]")]
	public class DeploymentHistoryController : ControllerBase
	{
		private IPermissionService _permissionService;
		private readonly ILogger<DeploymentHistoryController> _logger;
		private readonly IHttpContextAccessor _contextAccessor;
		private readonly pelvariaContext _context;

		public DeploymentHistoryController(ILogger<DeploymentHistoryController> logger, IHttpContextAccessor contextAccessor, pelvariaContext context, IPermissionService permissionService)
		{
			this._permissionService = permissionService;
			this._logger = logger;
			this._contextAccessor = contextAccessor;
			this._context = context;
		}


		[HttpGet]
		[Route("AllForProject")]
		[ProducesResponseType(200)]
		public async Task<ActionResult<IEnumerable<DeploymentHistory>>> GetAllForProject(int projectId)
		{
			// The check runs before the query because the project id comes straight from the
			// request, so no row needs loading first.
			string? actorId = User.FindFirstValue(ClaimTypes.NameIdentifier);
			if (actorId is null || !await _permissionService.CanViewProjectAsync(actorId, projectId))
				return Forbid();

			// Get all deployments for the specified project, ordered by creation date
			List<DeploymentHistory> histories = _context.DeploymentHistories
				.Where(x => x.ProjectId == projectId)
				.OrderByDescending(x => x.CreatedOn)
				.ToList();
			return Ok(histories);
		}


		[HttpGet]
		[Route("PreviousDeployments")]
		[ProducesResponseType(200)]
		[ProducesResponseType(400)]
		public async Task<ActionResult<IEnumerable<DeploymentHistory>>> GetPreviousDeploymentsForDeployment(int deploymentId)
		{
			// This loads the deployment only to learn its project and environment; a missing id
			// gives 400 with problem details instead of 404.
			Deployment? deployment = await _context.Deployments.FindAsync(deploymentId);
			if (deployment is null)
			{
				return BadRequest(new ProblemDetails
				{
					Status = 400,
					Title = "Unable to find target deployment.",
					Detail = "Make sure that the provided deployment exists."
				});
			}

			string? actorId = User.FindFirstValue(ClaimTypes.NameIdentifier);
			if (actorId is null || !await _permissionService.CanViewProjectAsync(actorId, deployment.ProjectId))
				return Forbid();

			// Keeps the five most recently completed histories in the same project and
			// environment, skipping this deployment's own records. For example, seven matches
			// return only the newest five by CompletedOn. AsNoTracking fits because the results
			// are only serialized.
			IQueryable<DeploymentHistory> deploymentHistories = _context.DeploymentHistories
				.Where(x => x.ProjectId == deployment.ProjectId && x.EnvironmentId == deployment.EnvironmentId && x.DeploymentId != deploymentId)
				.OrderByDescending(x => x.CompletedOn)
				.Take(5)
				.AsNoTracking();


			// The list converts implicitly to ActionResult and is sent as 200.
			return await deploymentHistories.ToListAsync();
		}


		[HttpGet("{id}")]
		[ProducesResponseType(200)]
		[ProducesResponseType(404)]
		[ProducesResponseType(400)]
		public async Task<ActionResult<DeploymentHistory>> GetAsync(int id)
		{
			// FindAsync looks up by primary key, so id is the history record's own id, not a
			// deployment id.
			DeploymentHistory? deploymentHistory = await _context.DeploymentHistories.FindAsync(id);
			if (deploymentHistory is null)
			{
				return NotFound();
			}

			string? actorId = User.FindFirstValue(ClaimTypes.NameIdentifier);
			if (actorId is null || !await _permissionService.CanViewProjectAsync(actorId, deploymentHistory.ProjectId))
				return Forbid();

			return deploymentHistory;
		}


		[Route("Deployment")]
		[HttpGet]
		[ProducesResponseType(200)]
		[ProducesResponseType(404)]
		[ProducesResponseType(400)]
		public async Task<ActionResult<DeploymentHistory>> GetByDeploymentIdAsync(int deploymentId)
		{
			// Matches on DeploymentId with no ordering, so any one history row for that deployment
			// may come back.
			DeploymentHistory? deploymentHistory = await _context.DeploymentHistories.FirstOrDefaultAsync(x => x.DeploymentId == deploymentId);
			if (deploymentHistory is null)
				return NotFound();

			string? actorId = User.FindFirstValue(ClaimTypes.NameIdentifier);
			if (actorId is null || !await _permissionService.CanViewProjectAsync(actorId, deploymentHistory.ProjectId))
				return Forbid();

			return deploymentHistory;
		}
	}
}

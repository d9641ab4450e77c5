using System;
using System.Security.Claims;
using System.Threading.Tasks;
using prireNo.Services.Authorization;
using prireNo.Services.MaintenanceMode;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;

namespace prireNo.Filters
{
    /// <summary>
    /// Returns 503 on every non-GET request while maintenance mode is enabled.
    /// Reads stay interactive so operators using a system admin's account can see
    /// what's running; only mutations are blocked. The toggle endpoint, repairs,
    /// and any other tooling carrying <see cref="AllowDuringMaintenanceAttribute"/>
    /// keep working through the lockdown.
    /// Also exempts callers who carry the System Administrator role — the admin who
    /// flipped the toggle can still configure the system (break-glass). Non-admin
    /// users get the 503 even if their team has admin permissions on other project
    /// groups; those are project-scoped and don't grant server-wide config access.
    /// </summary>
    public class MaintenanceModeFilter : IAsyncAuthorizationFilter
    {
        private readonly IMaintenanceModeService _maintenanceMode;
        private readonly IPermissionService _permissions;

        public MaintenanceModeFilter(
            IMaintenanceModeService maintenanceMode,
            IPermissionService permissions)
        {
            _maintenanceMode = maintenanceMode;
            _permissions = permissions;
        }

        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            var method = context.HttpContext.Request.Method;
            if (HttpMethods.IsGet(method) || HttpMethods.IsHead(method) || HttpMethods.IsOptions(method))
            {
                return;
            }

            if (HasAllowDuringMaintenanceAttribute(context))
            {
                return;
            }

            if (!await _maintenanceMode.IsEnabledAsync())
            {
                return;
            }

            var userId = context.HttpContext.User.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
            var isSystemAdmin = userId != null && await _permissions.IsSystemAdministratorAsync(userId);
            if (isSystemAdmin)
            {
                return;
            }

            var problemDetails = new ProblemDetails
            {
                Status = StatusCodes.Status503ServiceUnavailable,
                Title = "Maintenance mode is active. Only system administrators can make changes."
            };
            problemDetails.Extensions["maintenanceMode"] = true;
            context.Result = new ObjectResult(problemDetails)
            {
                StatusCode = StatusCodes.Status503ServiceUnavailable
            };
        }

        private static bool HasAllowDuringMaintenanceAttribute(AuthorizationFilterContext context)
        {
            if (context.ActionDescriptor is ControllerActionDescriptor descriptor)
            {
                if (descriptor.MethodInfo.GetCustomAttributes(typeof(AllowDuringMaintenanceAttribute), inherit: true).Length > 0)
                {
                    return true;
                }
                if (descriptor.ControllerTypeInfo.GetCustomAttributes(typeof(AllowDuringMaintenanceAttribute), inherit: true).Length > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

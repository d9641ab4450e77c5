using System;

namespace prireNo.Filters
{
    /// <summary>
    /// Marks a controller or action as exempt from <see cref="MaintenanceModeFilter"/>'s
    /// 503 lockdown. Apply to config-control endpoints — maintenance-mode toggle,
    /// sign-out, repairs that the operator must be able to run while the server is
    /// otherwise frozen.
    /// All non-GET requests to actions not carrying this attribute get rejected with
    /// 503 while maintenance mode is on, so reads (status page, dashboard, etc.) keep
    /// working.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class AllowDuringMaintenanceAttribute : Attribute
    {
    }
}

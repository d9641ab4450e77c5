/*
 * Contract for reading, checking and setting maintenance mode with an optional user name and
 * message, plus cache invalidation.
 */
using prireNo.Models.Settings;

namespace prireNo.Services.MaintenanceMode
{
    public interface IMaintenanceModeService
    {
        Task<MaintenanceModeDto> GetAsync();
        Task<bool> IsEnabledAsync();
        Task SetAsync(bool enabled, string? username, string? message);
        void InvalidateCache();
    }
}

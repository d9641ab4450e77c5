/*
 * Stores a maintenance-mode state as camelCase JSON in the 'maintenance-mode' configuration row
 * and serves reads from IMemoryCache for ten seconds. SetAsync upserts the row and then removes
 * the cache entry, so the next GetAsync on this cache reloads from the database. A cache that did
 * not see the write can return the old state for up to ten seconds.
 */
using prireNo.Data.Models;
using prireNo.Models.Settings;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace prireNo.Services.MaintenanceMode
{
    public class MaintenanceModeService : IMaintenanceModeService
    {
        private readonly pelvariaContext _context;
        private readonly IMemoryCache _cache;

        internal const string ConfigurationKey = "maintenance-mode";
        private const string CacheKey = "MaintenanceMode_State";

        private static readonly TimeSpan CacheDuration = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Writes use camelCase and reads ignore case, so rows stored with either PascalCase or
        /// camelCase names deserialize.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true
        };

        public MaintenanceModeService(pelvariaContext context, IMemoryCache cache)
        {
            _context = context;
            _cache = cache;
        }

        public async Task<MaintenanceModeDto> GetAsync()
        {
            // The cache holds the object reference, so every caller within the ten seconds gets
            // the same instance.
            if (_cache.TryGetValue(CacheKey, out MaintenanceModeDto? cached) && cached is not null)
                return cached;

            var config = await _context.Configurations.AsNoTracking()
                .FirstOrDefaultAsync(x => x.Item == ConfigurationKey);

            // A missing row or a stored JSON "null" both give a default MaintenanceModeDto.
            // Malformed JSON throws, because nothing here catches it.
            var dto = config is not null
                ? JsonSerializer.Deserialize<MaintenanceModeDto>(config.Json, JsonOptions) ?? new MaintenanceModeDto()
                : new MaintenanceModeDto();

            _cache.Set(CacheKey, dto, CacheDuration);
            return dto;
        }

        public async Task<bool> IsEnabledAsync()
        {
            var state = await GetAsync();
            return state.Enabled;
        }

        public async Task SetAsync(bool enabled, string? username, string? message)
        {
            // Disabling clears the timestamp, user and message, so no details from the previous
            // enable remain stored.
            var state = new MaintenanceModeDto
            {
                Enabled = enabled,
                EnabledAt = enabled ? DateTimeOffset.UtcNow : null,
                EnabledByUsername = enabled ? username : null,
                Message = enabled ? message : null
            };

            var json = JsonSerializer.Serialize(state, JsonOptions);
            // This query is tracked, unlike the one in GetAsync, so that the Json assignment below
            // is picked up by SaveChangesAsync.
            var existing = await _context.Configurations
                .FirstOrDefaultAsync(x => x.Item == ConfigurationKey);

            if (existing is null)
            {
                _context.Configurations.Add(new Configuration
                {
                    Item = ConfigurationKey,
                    Json = json
                });
            }
            else
            {
                existing.Json = json;
            }

            await _context.SaveChangesAsync();
            // The cache is removed only after the save succeeds; if SaveChangesAsync throws, the
            // cached state stays in place.
            InvalidateCache();
        }

        public void InvalidateCache()
        {
            _cache.Remove(CacheKey);
        }
    }
}

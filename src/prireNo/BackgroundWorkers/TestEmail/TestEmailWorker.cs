/*
 * Polls once a minute for the oldest queued task named "TestEmail" and sends a fixed HTML test
 * message to the address in that task's JSON arguments. It uses SMTP settings read from the
 * configurations table, with their stored secrets decrypted. Each cycle resolves a fresh context
 * from a new DI scope and handles at most one task. The task row moves from Queued to InProgress
 * and then to Success or Failed, and a matching log entry is submitted at the end.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models.Logs;
using prireNo.DataProtection;
using prireNo.Models.Settings;
using prireNo.Services.Email;

namespace prireNo.BackgroundWorkers.TestEmail
{
    public class TestEmailWorker : BackgroundService
    {
        private readonly ILogger<TestEmailWorker> _logger;
        /// <summary>
        /// Used to open a new scope per cycle, so each cycle starts with a new context and no
        /// tracked entities carry over from the previous one.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private readonly Interfaces.ITaskLoggingService _taskLoggingService;
        /// <summary>
        /// Read only for the encrypted MasterKey value when loading SMTP secrets.
        /// </summary>
        private readonly IConfiguration _configuration;

        public TestEmailWorker(
            ILogger<TestEmailWorker> logger,
            IServiceProvider serviceProvider,
            Interfaces.ITaskLoggingService taskLoggingService,
            IConfiguration configuration)
        {
            _logger = logger;
            _serviceProvider = serviceProvider;
            _taskLoggingService = taskLoggingService;
            _configuration = configuration;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    using var scope = _serviceProvider.CreateScope();
                    var context = scope.ServiceProvider.GetRequiredService<Data.Models.pelvariaContext>();

                    // The continue skips the delay at the bottom of the loop, so an unreachable
                    // database still costs one minute per retry, not two.
                    if (!context.Database.CanConnect())
                    {
                        await Task.Delay(60000, stoppingToken);
                        continue;
                    }

                    // Ordering by Queued makes this first-in first-out, and only one task is taken
                    // per cycle, so a backlog of five tasks takes about five minutes to clear.
                    var task = await context.Tasks
                        .Where(x => x.Name == "TestEmail" && x.State == "Queued")
                        .OrderBy(x => x.Queued)
                        .FirstOrDefaultAsync(stoppingToken);

                    if (task != null)
                    {
                        await ProcessTestEmail(task, context, stoppingToken);
                    }
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    // Cancellation ends the loop quietly, while any other exception is logged and
                    // the loop carries on after the usual delay.
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error in TestEmailWorker cycle");
                }

                // This delay sits outside the try, so a cancellation here propagates out of
                // ExecuteAsync and ends the worker.
                await Task.Delay(60000, stoppingToken);
            }
        }

        private async Task ProcessTestEmail(Data.Models.Task task, Data.Models.pelvariaContext context, CancellationToken stoppingToken)
        {
            // Saving InProgress before sending means the row no longer matches the Queued query,
            // so later cycles will not pick it up again.
            task.State = "InProgress";
            task.Started = DateTimeOffset.UtcNow;
            await context.SaveChangesAsync(stoppingToken);

            // The log entry reuses the task id. Started is non-null here because it was set just
            // above.
            var taskLog = new TaskLogEntry
            {
                Id = task.Id.ToString(),
                Title = task.Description,
                Started = task.Started!.Value,
                Status = "InProgress",
                TaskLogEntryChildren = [],
                TaskLogEntryElements = []
            };

            try
            {
                var recipient = "";
                if (!string.IsNullOrEmpty(task.Json))
                {
                    var args = JsonSerializer.Deserialize<TestEmailArgs>(task.Json, JsonOptions);
                    recipient = args?.EmailAddress ?? "";
                }

                // A missing Json, a JSON null, or an absent or blank address all throw here, which
                // routes into the catch and records the message as ErrorDetails.
                if (string.IsNullOrWhiteSpace(recipient))
                {
                    throw new InvalidOperationException("No recipient email address found in task arguments.");
                }

                var settings = await LoadSmtpSettingsFromDb(context);
                if (settings == null || string.IsNullOrEmpty(settings.Host))
                {
                    throw new InvalidOperationException("SMTP is not configured. Save SMTP settings before sending a test email.");
                }

                // The service is built from the settings just read from the database, so each test
                // uses the most recently saved SMTP values.
                var emailService = new EmailService(
                    Microsoft.Extensions.Options.Options.Create(settings),
                    _serviceProvider.GetRequiredService<ILogger<EmailService>>());

                var subject = "pelvaRia SMTP Test";
                var body = $@"<div style=""font-family: -apple-system, BlinkMacSystemFont, 'Segoe UI', Roboto, sans-serif; max-width: 600px; margin: 0 auto; padding: 20px;"">
  <h2 style=""color: #1976d2;"">pelvaRia SMTP Test</h2>
  <p>This is a test email sent from <strong>pelvaRia Server</strong>.</p>
  <p>If you received this message, your SMTP settings are configured correctly.</p>
  <hr style=""border: none; border-top: 1px solid #e0e0e0; margin: 20px 0;"" />
  <p style=""color: #666; font-size: 0.85em;"">Sent at {DateTimeOffset.UtcNow:yyyy-MM-dd HH:mm:ss} UTC</p>
</div>";

                _logger.LogInformation("Sending test email to {Recipient} (task {TaskId})", recipient, task.Id);
                await emailService.SendEmailAsync(recipient, null, subject, body, "Normal");

                task.State = "Success";
                task.Completed = DateTimeOffset.UtcNow;
                // Convert.ToInt32 rounds to the nearest whole number with ties to even: 2.6
                // seconds gives 3 and 2.5 gives 2.
                task.DurationInSeconds = Convert.ToInt32(task.Completed.Value.Subtract(task.Started!.Value).TotalSeconds);
                await context.SaveChangesAsync(stoppingToken);

                taskLog.Status = "Success";
                taskLog.Ended = DateTimeOffset.UtcNow;
                taskLog.TaskLogEntryElements.Add(new TaskLogEntryElement
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Test email sent successfully to {recipient}.",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Success"
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to send test email for task {TaskId}", task.Id);
                task.State = "Failed";
                task.Completed = DateTimeOffset.UtcNow;
                task.DurationInSeconds = Convert.ToInt32(task.Completed.Value.Subtract(task.Started!.Value).TotalSeconds);
                task.ErrorDetails = ex.Message;
                await context.SaveChangesAsync(stoppingToken);

                taskLog.Status = "Failed";
                taskLog.Ended = DateTimeOffset.UtcNow;
                taskLog.TaskLogEntryElements.Add(new TaskLogEntryElement
                {
                    Id = Guid.NewGuid().ToString(),
                    Details = $"Failed to send test email: {ex.Message}",
                    OccurredAt = DateTimeOffset.UtcNow,
                    Severity = "Error"
                });
            }

            // Runs after the task row is saved, in both the success and the failure outcome.
            await _taskLoggingService.TryAddTaskLogEntry(taskLog);
        }

        /// <summary>
        /// Load and decrypt SMTP settings from the configuration table.
        /// </summary>
        private async Task<SmtpSettings?> LoadSmtpSettingsFromDb(Data.Models.pelvariaContext context)
        {
            var smtpConfig = await context.Configurations
                .FirstOrDefaultAsync(x => x.Item == "smtp");

            if (smtpConfig == null) return null;

            var settings = JsonSerializer.Deserialize<SmtpSettings>(smtpConfig.Json, JsonOptions);
            if (settings == null) return null;

            try
            {
                // The configured MasterKey is itself encrypted. It is unwrapped via DPAPI to a
                // base64 string, then turned into raw key bytes.
                var encryptedKeyB64 = _configuration.GetValue("MasterKey", "") ?? "";
                var keyBase64 = DataProtectionUtility.DecryptMasterKeyViaDPAPI(encryptedKeyB64);
                var masterKey = Convert.FromBase64String(keyBase64);
                var encryptionService = new EncryptionService(masterKey);

                // Only non-empty fields are decrypted, so unset secrets stay empty strings.
                if (!string.IsNullOrEmpty(settings.Password))
                    settings.Password = Controllers.SettingsController.DecryptField(encryptionService, settings.Password);
                if (!string.IsNullOrEmpty(settings.OAuthClientSecret))
                    settings.OAuthClientSecret = Controllers.SettingsController.DecryptField(encryptionService, settings.OAuthClientSecret);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to decrypt SMTP secrets");
                settings.Password = "";
                settings.OAuthClientSecret = "";
            }

            return settings;
        }

        /// <summary>
        /// Shared by both deserialize calls. Camel case together with case-insensitive matching
        /// lets either "emailAddress" or "EmailAddress" bind.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// EmailAddress defaults to empty, so JSON without that property ends in the no-recipient
        /// failure.
        /// </summary>
        private class TestEmailArgs
        {
            public string EmailAddress { get; set; } = "";
        }
    }
}

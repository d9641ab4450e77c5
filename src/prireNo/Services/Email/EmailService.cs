/*
 * Builds one MIME message from a recipient string, subject, body and priority, then opens a
 * MailKit SMTP connection whose TLS mode depends on the configured port, signs in and sends.
 * Sign-in uses an OAuth2 client-credentials token when AuthMode is "OAuth2", otherwise a username
 * and password when a username is set, otherwise none. A new token and a new SMTP connection are
 * made for every send, and nothing is cached between calls. Invalid settings or addresses throw
 * before any network work starts.
 */
using prireNo.Interfaces;
using prireNo.Models.Settings;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MimeKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace prireNo.Services.Email
{
    public class EmailService : IEmailService
    {
        private readonly SmtpSettings _settings;
        private readonly ILogger<EmailService> _logger;

        public EmailService(IOptions<SmtpSettings> settings, ILogger<EmailService> logger)
        {
            _settings = settings.Value;
            _logger = logger;
        }

        /// <summary>
        /// Both the host and the sender address must be non-empty, and SendEmailAsync checks this
        /// first so that a missing setting fails before any message is built.
        /// </summary>
        public bool IsConfigured => !string.IsNullOrEmpty(_settings.Host) && !string.IsNullOrEmpty(_settings.FromAddress);

        public async Task SendEmailAsync(string to, string cc, string subject, string body, string priority)
        {
            if (!IsConfigured)
                throw new InvalidOperationException("SMTP is not configured. Set SmtpSettings in appsettings.json.");

            var message = new MimeMessage();
            message.From.Add(new MailboxAddress(_settings.FromName, _settings.FromAddress));

            // MailboxAddress.Parse throws on a malformed entry, so one bad address in to or cc
            // stops the whole send before the SMTP connection opens.
            foreach (var addr in ParseAddresses(to))
                message.To.Add(addr);

            if (!string.IsNullOrWhiteSpace(cc))
            {
                foreach (var addr in ParseAddresses(cc))
                    message.Cc.Add(addr);
            }

            message.Subject = subject;
            // The match ignores case and a null priority falls through to Normal: "HIGH" becomes
            // High, and "urgent" or null becomes Normal.
            message.Importance = priority?.ToLowerInvariant() switch
            {
                "high" => MessageImportance.High,
                "low" => MessageImportance.Low,
                _ => MessageImportance.Normal
            };

            var bodyBuilder = new BodyBuilder();
            // The HTML check only looks for a '<' and a '>' anywhere in the body, so plain text
            // such as "a < b > c" is also sent as HTML.
            if (body.Contains('<') && body.Contains('>'))
                bodyBuilder.HtmlBody = body;
            else
                bodyBuilder.TextBody = body;

            message.Body = bodyBuilder.ToMessageBody();

            using var client = new SmtpClient();

            // Port 465 always uses implicit TLS and port 587 always uses STARTTLS, and both ignore
            // UseSsl. On any other port UseSsl forces STARTTLS, and without it MailKit decides:
            // port 25 with UseSsl false gives Auto.
            var secureOption = _settings.Port switch
            {
                465 => SecureSocketOptions.SslOnConnect,
                587 => SecureSocketOptions.StartTls,
                _ => _settings.UseSsl ? SecureSocketOptions.StartTls : SecureSocketOptions.Auto
            };

            await client.ConnectAsync(_settings.Host, _settings.Port, secureOption);

            // AuthMode must match "OAuth2" exactly, including case. Any other value falls back to
            // password login, and an empty Username skips authentication entirely.
            if (_settings.AuthMode == "OAuth2")
            {
                var accessToken = await GetOAuth2AccessTokenAsync();
                var saslMechanism = new MailKit.Security.SaslMechanismOAuth2(_settings.Username, accessToken);
                await client.AuthenticateAsync(saslMechanism);
            }
            else if (!string.IsNullOrEmpty(_settings.Username))
            {
                await client.AuthenticateAsync(_settings.Username, _settings.Password);
            }

            await client.SendAsync(message);
            // The true argument sends QUIT before closing. If SendAsync throws, this line is
            // skipped and the using declaration still disposes the client.
            await client.DisconnectAsync(true);

            _logger.LogInformation("Email sent to {To} with subject \"{Subject}\"", to, subject);
        }

        /// <summary>
        /// Requests an app-only token from the tenant's Microsoft identity platform v2 endpoint,
        /// with the Exchange Online default scope. It runs on every OAuth2 send and uses a fresh
        /// HttpClient each time.
        /// </summary>
        private async Task<string> GetOAuth2AccessTokenAsync()
        {
            if (string.IsNullOrEmpty(_settings.TenantId) ||
                string.IsNullOrEmpty(_settings.OAuthClientId) ||
                string.IsNullOrEmpty(_settings.OAuthClientSecret))
            {
                throw new InvalidOperationException("OAuth2 requires TenantId, ClientId, and ClientSecret to be configured.");
            }

            var tokenUrl = $"https://login.microsoftonline.com/{_settings.TenantId}/oauth2/v2.0/token";

            using var httpClient = new HttpClient();
            var tokenRequest = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = _settings.OAuthClientId,
                ["client_secret"] = _settings.OAuthClientSecret,
                ["scope"] = "https://outlook.office365.com/.default"
            });

            var response = await httpClient.PostAsync(tokenUrl, tokenRequest);
            var responseBody = await response.Content.ReadAsStringAsync();

            // The response body goes only to the log, and the exception message carries just the
            // status code.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("OAuth2 token request failed: {StatusCode} {Body}", response.StatusCode, responseBody);
                throw new InvalidOperationException($"Failed to obtain OAuth2 access token: {response.StatusCode}");
            }

            var tokenResponse = JsonSerializer.Deserialize<OAuthTokenResponse>(responseBody);

            // If access_token is missing from the JSON, the property keeps its "" default. This
            // check therefore catches a null response and an absent token alike.
            if (string.IsNullOrEmpty(tokenResponse?.AccessToken))
                throw new InvalidOperationException("OAuth2 token response did not contain an access token.");

            return tokenResponse.AccessToken;
        }

        internal static IEnumerable<MailboxAddress> ParseAddresses(string addresses)
        {
            return addresses
                .Split([';', ','], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(addr => MailboxAddress.Parse(addr));
        }

        /// <summary>
        /// Only access_token is mapped, and every other field of the token response is ignored.
        /// </summary>
        private class OAuthTokenResponse
        {
            [JsonPropertyName("access_token")]
            public string AccessToken { get; set; } = "";
        }
    }
}

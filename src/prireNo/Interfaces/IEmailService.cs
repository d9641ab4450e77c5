namespace prireNo.Interfaces
{
    /// <summary>
    /// Callers can check IsConfigured before sending. Every SendEmailAsync parameter, including
    /// priority, is a plain string whose format the implementation defines.
    /// </summary>
    public interface IEmailService
    {
        /// <summary>
        /// Gets whether the email service is configured.
        /// </summary>
        bool IsConfigured { get; }

        /// <summary>
        /// Sends an email to the specified recipients.
        /// </summary>
        /// <param name="to">Recipient email addresses</param>
        /// <param name="cc">CC recipient email addresses</param>
        /// <param name="subject">Email subject line</param>
        /// <param name="body">Email body content</param>
        /// <param name="priority">Email priority</param>
        /// <returns>Task that completes when the email is sent</returns>
        Task SendEmailAsync(string to, string cc, string subject, string body, string priority);
    }
}

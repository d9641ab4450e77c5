/*
 * Turns any unhandled controller action exception into a 500 ProblemDetails response after logging
 * it with the action's display name. The full exception text goes into Detail only in the
 * Development environment; elsewhere clients see just the generic title.
 */
using System;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace prireNo.Filters
{
    public class ExceptionFilter : ExceptionFilterAttribute
    {
        private readonly ILogger<ExceptionFilter> _logger;
        private readonly IWebHostEnvironment _environment;

        public ExceptionFilter(ILogger<ExceptionFilter> logger, IWebHostEnvironment environment)
        {
            _logger = logger;
            _environment = environment;
        }

        public override void OnException(ExceptionContext exceptionContext)
        {
            _logger.LogError(exceptionContext.Exception, "Unhandled exception in {Action}", exceptionContext.ActionDescriptor.DisplayName);

            var problemDetails = new ProblemDetails
            {
                Status = 500,
                Title = "An unexpected error occurred. See server diagnostics log for details."
            };

            // Outside Development, Detail stays unset, so the stack trace appears only in the log
            // written above.
            if (_environment.IsDevelopment())
            {
                problemDetails.Detail = exceptionContext.Exception.ToString();
            }

            exceptionContext.Result = new ObjectResult(problemDetails)
            {
                StatusCode = StatusCodes.Status500InternalServerError
            };
            // Marking the exception handled stops MVC from rethrowing it, so the ObjectResult
            // above is what the client receives.
            exceptionContext.ExceptionHandled = true;
            base.OnException(exceptionContext);
        }
    }
}

// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Middleware): only the members that src/ uses.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Ixdalin.Ace.Hosting.Middleware
{
    /// <summary>
    /// Logs each request's method, path, status code and elapsed time, then passes it on. A request
    /// that throws is logged as 500 with its exception, and the exception goes on up.
    /// </summary>
    public class SerilogMiddleware
    {
        private const string MessageTemplate = "HTTP {RequestMethod} {RequestPath} responded {StatusCode} in {Elapsed:0.0000} ms";

        private readonly RequestDelegate _next;
        private readonly ILogger<SerilogMiddleware> _logger;

        public SerilogMiddleware(RequestDelegate next, ILogger<SerilogMiddleware> logger)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task InvokeAsync(HttpContext context)
        {
            var start = Stopwatch.GetTimestamp();
            try
            {
                await _next(context);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, MessageTemplate, context.Request.Method, context.Request.Path.Value,
                    StatusCodes.Status500InternalServerError, Stopwatch.GetElapsedTime(start).TotalMilliseconds);
                throw;
            }

            var statusCode = context.Response.StatusCode;
            var level = statusCode >= 500 ? LogLevel.Error : LogLevel.Information;
            _logger.Log(level, MessageTemplate, context.Request.Method, context.Request.Path.Value, statusCode,
                Stopwatch.GetElapsedTime(start).TotalMilliseconds);
        }
    }
}

// Stand-in for the unserved package Ixdalin.Ace.Hosting (namespace .Middleware): only the members that src/ uses.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Ixdalin.Ace.Hosting.Middleware
{
    /// <summary>
    /// Rejects a request that carries no Host header with 400 Bad Request and passes every other
    /// request on.
    /// </summary>
    public class HostFilteringMiddleware
    {
        private readonly RequestDelegate _next;

        public HostFilteringMiddleware(RequestDelegate next)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
        }

        public Task InvokeAsync(HttpContext context)
        {
            if (!context.Request.Host.HasValue)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return Task.CompletedTask;
            }

            return _next(context);
        }
    }
}

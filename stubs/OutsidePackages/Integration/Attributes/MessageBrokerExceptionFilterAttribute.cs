// Stand-in for the unserved package Ixdalin.MessageBroker.Integration (namespace .Attributes): only the members that src/ uses.
using System;
using MassTransit;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Ixdalin.MessageBroker.Integration.Attributes
{
    /// <summary>
    /// Turns a request to the backend services that timed out into 504 Gateway Timeout and one that
    /// the backend answered with a fault into 502 Bad Gateway, each with the exception's message.
    /// Other exceptions are left alone.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class MessageBrokerExceptionFilterAttribute : ExceptionFilterAttribute
    {
        public override void OnException(ExceptionContext context)
        {
            var exception = context.Exception is AggregateException aggregate && aggregate.InnerExceptions.Count == 1
                ? aggregate.InnerExceptions[0]
                : context.Exception;

            int statusCode;
            switch (exception)
            {
                case RequestTimeoutException:
                    statusCode = StatusCodes.Status504GatewayTimeout;
                    break;
                case RequestFaultException:
                    statusCode = StatusCodes.Status502BadGateway;
                    break;
                default:
                    return;
            }

            context.Result = new ObjectResult(exception.Message) { StatusCode = statusCode };
            context.ExceptionHandled = true;
        }
    }
}

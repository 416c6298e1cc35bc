/*
 * Turns a command type and its target device or devices into a bus request, sends it to the
 * command-execution side and converts the reply into a CommandResult. ExecuteAsync targets one
 * device and ExecuteBulkAsync a set of devices. Both validate their arguments and build the
 * message through CreateCommand or CreateBulkCommand. They return a failed 500 result when the
 * message cannot be built or when any error other than a request timeout occurs. Timeouts
 * propagate as exceptions, and successful replies go through Ok, which fills Error and a non-null
 * Payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Commands;
using MassTransit;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using CommandType = Ixdalin.MapView.Api.Models.CommandType;

namespace Ixdalin.MapView.Api.Application.Services.Commands
{
    internal class CommandService : ICommandService
    {
        private readonly ILogger<CommandService> _logger;
        private readonly IRequestClient<ICommandExecutionRequest> _requestClient;
        /// <summary>
        /// A second client is needed because each IRequestClient is bound to one request message
        /// type.
        /// </summary>
        private readonly IRequestClient<IBulkCommandExecutionRequest> _bulkRequestClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandService"/> class.
        /// </summary>
        public CommandService(ILogger<CommandService> logger, IRequestClient<ICommandExecutionRequest> requestClient, IRequestClient<IBulkCommandExecutionRequest> bulkRequestClient)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            _bulkRequestClient = bulkRequestClient ?? throw new ArgumentNullException(nameof(bulkRequestClient));
        }

        /// <inheritdoc />
        public async Task<CommandResult> ExecuteAsync(CommandType commandType, string deviceId, CommandContext context, UserContext userContext)
        {
            if (commandType == null)
            {
                throw new ArgumentNullException(nameof(commandType));
            }

            if (string.IsNullOrEmpty(deviceId))
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // Create the correct command and prepare its parameters.
            var request = CreateCommand(commandType, deviceId, context, userContext);

            // A null request means the user context had no user name or no workstation name; this
            // is reported as a failed result rather than thrown.
            if (request == null)
            {
                return InternalServerError("Failed to create command.");
            }

            try
            {
                // No timeout or cancellation token is passed, so the request client's own timeout
                // applies; when it elapses, RequestTimeoutException is rethrown below.
                var response = await _requestClient.GetResponse<ICommandExecutionResponse>(request);

                return Ok(response.Message);
            }
            catch (RequestTimeoutException)
            {
                // Let the exception handling middleware convert this into a 504 response (gateway timeout)
                throw;
            }
            catch (Exception ex)
            {
                // We don't want to expose the exception, because it could contain internal stuff we don't want
                // to let the outside world know about. Instead we send an almost generic error message.
                var errorMessage = "Command execution failed due to internal server error.";
                _logger.LogWarning(ex, "Failed to execute command");
                return new CommandResult
                {
                    Success = false,
                    Error = new Error(StatusCodes.Status500InternalServerError, errorMessage)
                };
            }
        }

        /// <inheritdoc />
        public async Task<CommandResult> ExecuteBulkAsync(CommandType commandType, BulkCommandContext context, UserContext userContext)
        {
            if (commandType == null)
            {
                throw new ArgumentNullException(nameof(commandType));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // Create the correct command and prepare its parameters.
            var request = CreateBulkCommand(commandType, context, userContext);

            if (request == null)
            {
                return InternalServerError("Failed to create command.");
            }

            try
            {
                var response = await _bulkRequestClient.GetResponse<IBulkCommandExecutionResponse>(request);

                // The bulk reply is reduced to one result: the first failing device response wins,
                // otherwise the first successful one. For example, replies [success, failure A,
                // failure B] give failure A; when every device succeeds, only the first reply's
                // payload is returned.
                var erroneousResult = response.Message.Responses.FirstOrDefault(x => !x.Success);

                return Ok(erroneousResult ?? response.Message.Responses.FirstOrDefault(x => x.Success));
            }
            catch (RequestTimeoutException)
            {
                // Let the exception handling middleware convert this into a 504 response (gateway timeout)
                throw;
            }
            catch (Exception ex)
            {
                // We don't want to expose the exception, because it could contain internal stuff we don't want
                // to let the outside world know about. Instead we send an almost generic error message.
                var errorMessage = "Command execution failed due to internal server error.";
                _logger.LogWarning(ex, "Failed to execute command");
                return new CommandResult
                {
                    Success = false,
                    Error = new Error(StatusCodes.Status500InternalServerError, errorMessage)
                };
            }
        }

        /// <summary>
        /// Used when the request cannot be built; a null message falls back to the generic
        /// internal-error text.
        /// </summary>
        private static CommandResult InternalServerError(string message)
        {
            return new CommandResult
            {
                Success = false,
                Error = new Error(StatusCodes.Status500InternalServerError, message ?? "Command execution failed due to internal server error.")
            };
        }

        /// <summary>
        /// On success Error stays null; on failure the reply's ErrorCode becomes the error status,
        /// with ErrorMessage or fallback text. A null payload becomes an empty dictionary, so
        /// callers can read it without a null check.
        /// </summary>
        private static CommandResult Ok(ICommandExecutionResponse response)
        {
            return new CommandResult
            {
                Success = response.Success,
                Error = response.Success ? null : new Error(response.ErrorCode, response.ErrorMessage ?? "Command execution failed but no specific reason was provided."),
                Payload = response.Payload ?? new Dictionary<string, string>()
            };
        }

        /// <summary>
        /// Expects a non-null userContext, which ExecuteAsync has already checked; the user name is
        /// read directly from it.
        /// </summary>
        private ICommandExecutionRequest CreateCommand(CommandType commandType, string deviceId, CommandContext context, UserContext userContext)
        {
            if (commandType == null)
            {
                throw new ArgumentNullException(nameof(commandType));
            }

            // User name and workstation name are both required; if either is empty an error is
            // logged and null is returned, and ExecuteAsync turns that into "Failed to create
            // command."
            if (string.IsNullOrEmpty(userContext.UserName))
            {
                _logger.LogError("Failed to resolve user in the current scope.");
                return null;
            }

            if (string.IsNullOrEmpty(userContext.WorkstationName))
            {
                _logger.LogError("Failed to resolve caller origin");
                return null;
            }

            // IssuedAt and ExpireAfter come from two separate reads of the local clock, so the
            // expiry is five minutes after its own read. For example, issued at T gives an expiry
            // of T plus five minutes plus the tiny gap between the reads. A missing context sends
            // an empty parameter set.
            return new CommandExecutionRequest
            {
                UserContext = userContext,
                DomainId = commandType.DomainId,
                CommandTypeId = commandType.Id,
                DeviceId = deviceId,
                IssuedAt = DateTimeOffset.Now,
                ExpireAfter = DateTimeOffset.Now.AddMinutes(5),
                Parameters = context?.Parameters ?? new Dictionary<string, string>(),
            };
        }

        /// <summary>
        /// Applies the same identity checks as CreateCommand, but builds one request that carries
        /// every device id as passed in context.DeviceIds.
        /// </summary>
        private IBulkCommandExecutionRequest CreateBulkCommand(CommandType commandType, BulkCommandContext context, UserContext userContext)
        {
            if (commandType == null)
            {
                throw new ArgumentNullException(nameof(commandType));
            }

            if (string.IsNullOrEmpty(userContext.UserName))
            {
                _logger.LogError("Failed to resolve user in the current scope.");
                return null;
            }

            if (string.IsNullOrEmpty(userContext.WorkstationName))
            {
                _logger.LogError("Failed to resolve caller origin");
                return null;
            }

            return new BulkCommandExecutionRequest
            {
                UserContext = userContext,
                DomainId = commandType.DomainId,
                CommandTypeId = commandType.Id,
                DeviceIds = context.DeviceIds,
                IssuedAt = DateTimeOffset.Now,
                ExpireAfter = DateTimeOffset.Now.AddMinutes(5),
                Parameters = context?.Parameters ?? new Dictionary<string, string>(),
            };
        }

        /// <summary>
        /// Mutable carrier for the single-device contract; its properties are filled by
        /// CreateCommand.
        /// </summary>
        private class CommandExecutionRequest : ICommandExecutionRequest
        {
            public string DomainId { get; set; }

            public string DeviceId { get; set; }

            public string CommandTypeId { get; set; }

            public DateTimeOffset IssuedAt { get; set; }

            public DateTimeOffset ExpireAfter { get; set; }

            public IDictionary<string, string> Parameters { get; set; }

            public UserContext UserContext { get; set; }
        }

        /// <summary>
        /// Mutable carrier for the bulk contract; its properties are filled by CreateBulkCommand.
        /// </summary>
        private class BulkCommandExecutionRequest : IBulkCommandExecutionRequest
        {
            public string DomainId { get; set; }

            public IEnumerable<string> DeviceIds { get; set; }

            public string CommandTypeId { get; set; }

            public DateTimeOffset IssuedAt { get; set; }

            public DateTimeOffset ExpireAfter { get; set; }

            public IDictionary<string, string> Parameters { get; set; }

            public UserContext UserContext { get; set; }
        }
    }
}

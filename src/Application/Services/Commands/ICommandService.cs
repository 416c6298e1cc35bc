/*
 * Contract for running commands as a given user. A command runs either against one device with a
 * command context, or as a bulk command with a bulk context, and each returns a command result.
 * CommandType is aliased to the Models type.
 */
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using CommandType = Ixdalin.MapView.Api.Models.CommandType;


namespace Ixdalin.MapView.Api.Application.Services.Commands
{
    public interface ICommandService
    {
        /// <summary>
        /// Executes a command
        /// </summary>
        Task<CommandResult> ExecuteAsync(CommandType commandType, string deviceId, CommandContext context, UserContext userContext);

        /// <summary>
        /// Executes a bulk command
        /// </summary>
        Task<CommandResult> ExecuteBulkAsync(CommandType commandType, BulkCommandContext context, UserContext userContext);
    }
}

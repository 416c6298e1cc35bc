// Stand-in for the backend services that run device commands and tell which commands a device or
// an area offers: a result per device (a failure for an unknown device, or a command that its
// device type does not list), and for a device or area the command types of its type, each with
// whether the caller can run it now and why.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Commands;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ContextualCommands;
using MassTransit;

namespace BackendStandIn
{
    public class CommandConsumer :
        IConsumer<ICommandExecutionRequest>,
        IConsumer<IBulkCommandExecutionRequest>,
        IConsumer<IContextualDeviceCommandsRequest>,
        IConsumer<IContextualAreaCommandsRequest>
    {
        /// <summary>The command type property that names the permission a command needs.</summary>
        public const string RequiredPermissionKey = "CommandTypePropertiesKeys.RequiredPermissionName";

        /// <summary>The claim that grants each permission, as the map view API reads them.</summary>
        private static readonly Dictionary<string, string> PermissionClaims = new Dictionary<string, string>
        {
            ["Door"] = "http://dalrilin.com/claims/canissuedoorcommands",
            ["Reader"] = "http://dalrilin.com/claims/canissuereadercommands",
            ["Controller"] = "http://dalrilin.com/claims/canissuecontrollercommands",
            ["System"] = "http://dalrilin.com/claims/canissuesystemcommands",
            ["SpecialDoor"] = "http://dalrilin.com/claims/canissuespecialdoorcommands",
            ["DipDop"] = "http://dalrilin.com/claims/canissuedipdopcommands",
            ["IntrusionControl"] = "http://dalrilin.com/claims/canissueintrusioncommands",
        };

        /// <summary>A device with a state of this value offers no command.</summary>
        private const string OfflineValue = "Offline";

        private readonly DataStore _data;

        public CommandConsumer(DataStore data)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public Task Consume(ConsumeContext<ICommandExecutionRequest> context)
        {
            var r = context.Message;
            return context.RespondAsync<ICommandExecutionResponse>(Execute(r.DomainId, r.DeviceId, r.CommandTypeId, r.ExpireAfter, r.Parameters));
        }

        public Task Consume(ConsumeContext<IBulkCommandExecutionRequest> context)
        {
            var r = context.Message;
            var responses = (r.DeviceIds ?? Enumerable.Empty<string>())
                .Select(id => Execute(r.DomainId, id, r.CommandTypeId, r.ExpireAfter, r.Parameters))
                .ToList();
            return context.RespondAsync<IBulkCommandExecutionResponse>(new { Responses = responses });
        }

        public Task Consume(ConsumeContext<IContextualDeviceCommandsRequest> context)
        {
            var r = context.Message;
            var device = _data.Devices.FirstOrDefault(d => d.Id == r.DeviceId && Query.Is(r.DomainId, d.DomainId));
            var type = _data.DeviceTypes.FirstOrDefault(t => t.Id == device?.DeviceTypeId);
            var offline = device != null && _data.SnapshotStates().Any(s =>
                s.Entity?.EntityId == device.Id && s.StateValue?.Value == OfflineValue);
            var commands = Evaluate(type?.CommandTypeIds, r.UserContext, offline);
            return context.RespondAsync<IContextualCommandsResponse>(new { ContextualCommands = commands });
        }

        public Task Consume(ConsumeContext<IContextualAreaCommandsRequest> context)
        {
            var r = context.Message;
            var area = _data.Areas.FirstOrDefault(a => a.Id == r.AreaId && Query.Is(r.DomainId, a.DomainId));
            var type = _data.AreaTypes.FirstOrDefault(t => t.Id == area?.AreaTypeId);
            var commands = Evaluate(type?.CommandTypeIds, r.UserContext, false);
            return context.RespondAsync<IContextualCommandsResponse>(new { ContextualCommands = commands });
        }

        private CommandExecutionResult Execute(string domainId, string deviceId, string commandTypeId,
            DateTimeOffset expireAfter, IDictionary<string, string> parameters)
        {
            var device = _data.Devices.FirstOrDefault(d => d.Id == deviceId && Query.Is(domainId, d.DomainId));
            if (device == null)
            {
                return CommandExecutionResult.Failure(deviceId, 404, $"Unknown device '{deviceId}' in domain '{domainId}'");
            }

            var type = _data.DeviceTypes.FirstOrDefault(t => t.Id == device.DeviceTypeId);
            if (type?.CommandTypeIds == null || !type.CommandTypeIds.Contains(commandTypeId))
            {
                return CommandExecutionResult.Failure(deviceId, 400,
                    $"Command '{commandTypeId}' is not valid for device '{deviceId}' of type '{device.DeviceTypeId}'");
            }

            if (expireAfter != default && expireAfter < DateTimeOffset.Now)
            {
                return CommandExecutionResult.Failure(deviceId, 408, $"Command '{commandTypeId}' expired at {expireAfter:O}");
            }

            var payload = new Dictionary<string, string>
            {
                ["DeviceId"] = deviceId,
                ["CommandTypeId"] = commandTypeId,
                ["ExecutedAt"] = DateTimeOffset.UtcNow.ToString("O"),
            };
            foreach (var parameter in parameters ?? new Dictionary<string, string>())
            {
                payload["Parameter." + parameter.Key] = parameter.Value;
            }

            return new CommandExecutionResult { DeviceId = deviceId, Success = true, Payload = payload };
        }

        private List<ContextualCommand> Evaluate(IEnumerable<string> commandTypeIds, UserContext user, bool offline)
        {
            var now = DateTimeOffset.UtcNow;
            return (commandTypeIds ?? Enumerable.Empty<string>()).Select(id =>
            {
                var commandType = _data.CommandTypes.FirstOrDefault(c => c.Id == id);
                string reasonType, reasonText;
                if (commandType == null)
                {
                    (reasonType, reasonText) = ("NotValidForConfiguration", $"Command type '{id}' is not configured");
                }
                else if (!HasPermission(commandType, user, out var claim))
                {
                    (reasonType, reasonText) = ("NoPermission", $"The user lacks the claim {claim}");
                }
                else if (offline)
                {
                    (reasonType, reasonText) = ("NotValidForDeviceState", "The device is offline");
                }
                else
                {
                    (reasonType, reasonText) = ("Allowed", null);
                }

                return new ContextualCommand
                {
                    CommandTypeId = id,
                    CanExecute = reasonType == "Allowed",
                    ReasonType = reasonType,
                    ReasonText = reasonText,
                    EvaluatedOn = now,
                };
            }).ToList();
        }

        private static bool HasPermission(CommandType commandType, UserContext user, out string claim)
        {
            claim = null;
            if (commandType.Properties == null
                || !commandType.Properties.TryGetValue(RequiredPermissionKey, out var permission)
                || !PermissionClaims.TryGetValue(permission ?? string.Empty, out claim))
            {
                return true;
            }

            var required = claim;
            return user?.Claims?.Any(c => c.Type == required && bool.TryParse(c.Value, out var granted) && granted) == true;
        }
    }

    /// <summary>The result of a command on one device.</summary>
    public class CommandExecutionResult : ICommandExecutionResponse
    {
        public string DeviceId { get; set; }
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public IDictionary<string, string> Payload { get; set; }

        public static CommandExecutionResult Failure(string deviceId, int code, string message) =>
            new CommandExecutionResult
            {
                DeviceId = deviceId,
                Success = false,
                ErrorCode = code,
                ErrorMessage = message,
                Payload = new Dictionary<string, string>(),
            };
    }
}

// Stand-in for the backend services that keep per-user key-values (in memory here: the update and
// remove commands change what the key-value request answers) and that answer the version command
// with their own version fact.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Commands.KeyValues;
using Ixdalin.MessageBroker.Contracts.Commands.Versions;
using Ixdalin.MessageBroker.Contracts.Facts.Versions;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.KeyValues;
using MassTransit;

namespace BackendStandIn
{
    public class SettingsConsumer :
        IConsumer<IKeyValueRequest>,
        IConsumer<IUpdateKeyValueCommand>,
        IConsumer<IRemoveKeyValueCommand>,
        IConsumer<ISendVersionCommand>
    {
        private readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

        public Task Consume(ConsumeContext<IKeyValueRequest> context)
        {
            var r = context.Message;
            _values.TryGetValue(StoreKey(r.KeyValueContext, r.Key), out var value);
            return context.RespondAsync<IKeyValueResponse>(new { r.Key, Value = value });
        }

        public Task Consume(ConsumeContext<IUpdateKeyValueCommand> context)
        {
            var c = context.Message;
            _values[StoreKey(c.KeyValueContext, c.Key)] = c.Value;
            return Task.CompletedTask;
        }

        public Task Consume(ConsumeContext<IRemoveKeyValueCommand> context)
        {
            var c = context.Message;
            _values.TryRemove(StoreKey(c.KeyValueContext, c.Key), out _);
            return Task.CompletedTask;
        }

        public Task Consume(ConsumeContext<ISendVersionCommand> context)
        {
            var assembly = typeof(SettingsConsumer).Assembly;
            return context.Publish<IVersionFact>(new
            {
                Id = "BackendStandIn",
                Name = "Backend services stand-in",
                Description = "Stands in for the access management system's identity server and backend services.",
                IsApi = false,
                Version = assembly.GetName().Version?.ToString(),
                ProductVersion = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion,
            });
        }

        /// <summary>A value belongs to a user, an application and a key; the machine name is not part of it.</summary>
        private static string StoreKey(KeyValueContext context, string key) =>
            $"{context?.UserId}\n{context?.ApplicationName}\n{key}";
    }
}

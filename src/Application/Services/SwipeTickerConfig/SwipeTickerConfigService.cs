/*
 * Stores, reads and deletes a per-user swipe ticker configuration, held as a JSON string in a
 * key-value store reached over the message bus. Every operation addresses the same key, _KeyName,
 * under a KeyValueContext that GetContext builds from the user id and _AppName. Reads are
 * request/response calls that turn the stored JSON into a ConfigModel. Updates and deletes are
 * published as commands, and nothing waits for a result from the store.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Commands.KeyValues;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.KeyValues;
using MassTransit;
using Microsoft.Extensions.Logging;

namespace Ixdalin.MapView.Api.Application.Services.SwipeTickerConfig
{
    /// <inheritdoc />
    internal class SwipeTickerConfigService : ISwipeTickerConfigService
    {
        private readonly ILogger<SwipeTickerConfigService> _logger;
        private readonly IRequestClient<IKeyValueRequest> _requestClient;
        private readonly IPublishEndpoint _publishEndpoint;
        /// <summary>
        /// All three message types return this as their Key, so together with the context it names
        /// one user's configuration.
        /// </summary>
        private const string _KeyName = "SwipeTickerConfig";
        private const string _AppName = "MapViewer";

        /// <summary>
        /// Initializes a new instance of the <see cref="SwipeTickerConfigService" /> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="requestClient">The request client.</param>
        /// <param name="publishEndpoint">The bus publish endpoint.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public SwipeTickerConfigService(
            ILogger<SwipeTickerConfigService> logger,
            IRequestClient<IKeyValueRequest> requestClient,
            IPublishEndpoint publishEndpoint
        )
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            _publishEndpoint = publishEndpoint ?? throw new ArgumentNullException(nameof(publishEndpoint));
        }

        /// <inheritdoc />
        public async Task<ConfigModel> QueryAsync(string userId)
        {
            // Empty ids are rejected like null, so every context built here carries a non-empty
            // user id.
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            _logger.LogDebug("Received config query for user: {0}", userId);

            // The request carries only the context and the fixed key; the reply supplies the
            // stored value.
            var query = new KeyValueRequest(GetContext(userId));

            // GetResponse throws on a timeout or on a fault reply; this method has no catch, so
            // the exception reaches the caller without a log entry.
            var response = await _requestClient.GetResponse<IKeyValueResponse>(query);

            // The null-conditional chain treats a missing response, message or value as nothing
            // stored, and the method returns null.
            var jsonString = response?.Message?.Value;

            // Deserialize uses System.Text.Json defaults, so property names must match ConfigModel
            // case-sensitively and malformed JSON throws JsonException; UpdateAsync serializes
            // with the same defaults, so its output reads back cleanly.
            return jsonString == null
                ? null
                : JsonSerializer.Deserialize<ConfigModel>(jsonString);
        }

        public Task UpdateAsync(string userId, ConfigModel config)
        {
            // config is validated before userId, so a call missing both reports config.
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            _logger.LogDebug("Received request for updating config for user: {0}", userId);

            // Serializing a non-null object produces at least "{}", so the empty-value check in
            // UpdateKeyValueCommand does not fire for valid input.
            var value = JsonSerializer.Serialize(config);
            var cmd = new UpdateKeyValueCommand(GetContext(userId), value);

            // The returned task completes once the command is published, not when the store has
            // applied it.
            return _publishEndpoint.Publish(cmd);
        }

        /// <inheritdoc />
        public Task DeleteAsync(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            _logger.LogDebug("Received request for deleting config for user: {0}", userId);

            // The delete command carries no value, and this method does not check whether an entry
            // exists.
            var cmd = new RemoveKeyValueCommand(GetContext(userId));

            return _publishEndpoint.Publish(cmd);
        }

        /// <summary>
        /// Remove command.
        /// </summary>
        /// <seealso cref="Ixdalin.MessageBroker.Contracts.Commands.KeyValues.IRemoveKeyValueCommand" />
        private class RemoveKeyValueCommand : IRemoveKeyValueCommand
        {
            /// <summary>
            /// A context is required; the key is fixed to _KeyName, so callers cannot target
            /// another key.
            /// </summary>
            public RemoveKeyValueCommand(KeyValueContext context)
            {
                KeyValueContext = context ?? throw new ArgumentNullException(nameof(context));
            }

            /// <inheritdoc />
            public KeyValueContext KeyValueContext { get; }

            /// <inheritdoc />
            public string Key => _KeyName;
        }

        /// <summary>
        /// Upodate command.
        /// </summary>
        /// <seealso cref="Ixdalin.MessageBroker.Contracts.Commands.KeyValues.IUpdateKeyValueCommand" />
        private class UpdateKeyValueCommand : IUpdateKeyValueCommand
        {
            public UpdateKeyValueCommand(KeyValueContext context, string value)
            {
                // An empty value is rejected as well as null, and both are reported as
                // ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(value));
                }

                KeyValueContext = context ?? throw new ArgumentNullException(nameof(context));
                Value = value;
            }

            /// <inheritdoc />
            public KeyValueContext KeyValueContext { get; }
            /// <inheritdoc />
            public string Value { get; }

            /// <inheritdoc />
            public string Key => _KeyName;
        }

        /// <summary>
        /// Get query.
        /// </summary>
        /// <seealso cref="Ixdalin.MessageBroker.Contracts.RequestResponse.KeyValues.IKeyValueRequest" />
        private class KeyValueRequest : IKeyValueRequest
        {
            /// <summary>
            /// Like the two commands, the request varies only by its context and always exposes the
            /// same Key.
            /// </summary>
            public KeyValueRequest(KeyValueContext context)
            {
                KeyValueContext = context ?? throw new ArgumentNullException(nameof(context));
            }

            /// <inheritdoc />
            public KeyValueContext KeyValueContext { get; }

            /// <inheritdoc />
            public string Key => _KeyName;
        }

        /// <summary>
        /// Creates the context.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        private static KeyValueContext GetContext(string userId)
        {
            // The middle argument is always null here, so only the user id and _AppName vary
            // between contexts.
            return new KeyValueContext(userId, null, _AppName);
        }
    }
}

/*
 * Sets up messaging in two phases. ConfigureContainer registers the consumers and the request
 * clients that services inject. ConfigureEndpoints later binds those registered consumers to one
 * receive endpoint using the built container. A consumer must be added in the first phase before
 * the second can configure it, and a service that asks for IRequestClient of a request type needs
 * that type listed here.
 */
using Autofac;
using Ixdalin.MapView.Api.Consumers;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Areas;
using Ixdalin.MessageBroker.Contracts.RequestResponse.AreaTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.KeyValues;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CardHolderImages;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Commands;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CommandTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ContextualCommands;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Devices;
using Ixdalin.MessageBroker.Contracts.RequestResponse.DeviceTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Events;
using Ixdalin.MessageBroker.Contracts.RequestResponse.EventTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.SceneNodes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Scenes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.SceneImages;
using Ixdalin.MessageBroker.Contracts.RequestResponse.States;
using Ixdalin.MessageBroker.Contracts.RequestResponse.StateTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ThreatLevels;
using Ixdalin.MessageBroker.Integration.Configuration;
using GreenPipes;
using MassTransit;
using MassTransit.AutofacIntegration;
using MassTransit.RabbitMqTransport;

namespace Ixdalin.MapView.Api.Configuration
{
    internal class MessageBrokerConfiguration : IMessageBrokerConfiguration
    {
        public void ConfigureContainer(IContainerBuilderConfigurator config)
        {
            // This is registration only; these classes receive nothing until ConfigureEndpoints
            // attaches them to an endpoint.
            config.AddConsumer<AmsEventConsumer>();
            config.AddConsumer<StateConsumer>();
            config.AddConsumer<SceneChangeConsumer>();
            config.AddConsumer<SceneNodeChangeConsumer>();
            config.AddConsumer<SceneImageChangeConsumer>();
            config.AddConsumer<VersionConsumer>();

            // This fifteen-second response timeout is passed to only some of the clients below;
            // the rest fall back to MassTransit's default timeout.
            var timeout = RequestTimeout.After(s: 15);
            config.AddRequestClient<IAreasRequest>();
            config.AddRequestClient<IAreaTypesRequest>(timeout);
            config.AddRequestClient<IDevicesRequest>();
            config.AddRequestClient<IDeviceTypesRequest>(timeout);
            config.AddRequestClient<IEventsRequest>();
            config.AddRequestClient<IEventTypesRequest>(timeout);
            config.AddRequestClient<ICommandExecutionRequest>(timeout);
            config.AddRequestClient<IBulkCommandExecutionRequest>(timeout);
            config.AddRequestClient<ICommandTypesRequest>(timeout);
            config.AddRequestClient<IContextualDeviceCommandsRequest>(timeout);
            config.AddRequestClient<IContextualAreaCommandsRequest>(timeout);
            config.AddRequestClient<ICredentialHolderImageRequest>();
            // ThreatLevelsProvider depends on this client; a reply later than fifteen seconds
            // surfaces there as an exception that it logs and rethrows.
            config.AddRequestClient<IThreatLevelsRequest>(timeout);
            config.AddRequestClient<IStatesRequest>(timeout);
            config.AddRequestClient<IStateTypesRequest>(timeout);
            config.AddRequestClient<IScenesRequest>();
            config.AddRequestClient<IAddSceneRequest>();
            config.AddRequestClient<IUpdateSceneRequest>();
            config.AddRequestClient<IDeleteSceneRequest>();
            config.AddRequestClient<ISceneNodesRequest>();
            config.AddRequestClient<IAddSceneNodeRequest>();
            config.AddRequestClient<IUpdateSceneNodeRequest>();
            config.AddRequestClient<IDeleteSceneNodeRequest>();
            config.AddRequestClient<ISceneImagesRequest>();
            config.AddRequestClient<IAddSceneImageRequest>();
            config.AddRequestClient<IUpdateSceneImageRequest>();
            config.AddRequestClient<IKeyValueRequest>(timeout);
        }

        public void ConfigureEndpoints(IComponentContext context, IRabbitMqBusFactoryConfigurator config)
        {
            // All six consumers share this single endpoint, which is given no queue name here.
            config.ReceiveEndpoint(ec =>
            {
                // Event and state messages have no concurrency limit here and may be processed
                // concurrently.
                ec.ConfigureConsumer<AmsEventConsumer>(context);
                ec.ConfigureConsumer<StateConsumer>(context);
                // A concurrency limit of one makes this consumer handle messages one at a time, so
                // scene changes are never applied in parallel; the same holds for the node, image
                // and version consumers below.
                ec.ConfigureConsumer<SceneChangeConsumer>(context, c => c.UseConcurrencyLimit(1));
                ec.ConfigureConsumer<SceneNodeChangeConsumer>(context, c => c.UseConcurrencyLimit(1));
                ec.ConfigureConsumer<SceneImageChangeConsumer>(context, c => c.UseConcurrencyLimit(1));
                ec.ConfigureConsumer<VersionConsumer>(context, c => c.UseConcurrencyLimit(1));
            });
        }
    }
}

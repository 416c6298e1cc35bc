// Stand-in for the unserved package Ixdalin.MessageBroker.Integration (namespace .Configuration): only the members that src/ uses.
using Autofac;
using MassTransit.AutofacIntegration;
using MassTransit.RabbitMqTransport;

namespace Ixdalin.MessageBroker.Integration.Configuration
{
    /// <summary>A service's part of the bus set-up, handed to AddMessageBroker.</summary>
    public interface IMessageBrokerConfiguration
    {
        /// <summary>Registers the service's consumers and request clients.</summary>
        void ConfigureContainer(IContainerBuilderConfigurator config);

        /// <summary>Adds the service's receive endpoints while the bus is created.</summary>
        void ConfigureEndpoints(IComponentContext context, IRabbitMqBusFactoryConfigurator config);
    }
}

// Stand-in for the unserved package MassTransit.Autofac (namespace MassTransit.AutofacIntegration): only the members that src/ uses.
using System;
using MassTransit.ConsumeConfigurators;

namespace MassTransit.AutofacIntegration
{
    /// <summary>
    /// Registers consumers and request clients for the bus that AddMessageBroker puts in the
    /// container.
    /// </summary>
    public interface IContainerBuilderConfigurator
    {
        /// <summary>Registers a consumer; it is resolved from the container for every message.</summary>
        IConsumerRegistrationConfigurator<TConsumer> AddConsumer<TConsumer>(Action<IConsumerConfigurator<TConsumer>> configure = null)
            where TConsumer : class, IConsumer;

        /// <summary>Registers <c>IRequestClient&lt;TRequest&gt;</c>, sending by the message type's convention.</summary>
        void AddRequestClient<TRequest>(RequestTimeout timeout = default)
            where TRequest : class;
    }

    /// <summary>Forwards the registrations to MassTransit's service collection configurator.</summary>
    internal sealed class ContainerBuilderConfigurator : IContainerBuilderConfigurator
    {
        private readonly IRegistrationConfigurator _configurator;

        public ContainerBuilderConfigurator(IRegistrationConfigurator configurator)
        {
            _configurator = configurator ?? throw new ArgumentNullException(nameof(configurator));
        }

        public IConsumerRegistrationConfigurator<TConsumer> AddConsumer<TConsumer>(Action<IConsumerConfigurator<TConsumer>> configure = null)
            where TConsumer : class, IConsumer
        {
            return _configurator.AddConsumer(configure);
        }

        public void AddRequestClient<TRequest>(RequestTimeout timeout = default)
            where TRequest : class
        {
            _configurator.AddRequestClient<TRequest>(timeout);
        }
    }
}

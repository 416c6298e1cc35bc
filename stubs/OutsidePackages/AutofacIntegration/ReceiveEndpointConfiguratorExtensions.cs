// Stand-in for the unserved package MassTransit.Autofac (namespace MassTransit.AutofacIntegration): only the members that src/ uses.
using System;
using Autofac;
using MassTransit.ConsumeConfigurators;

namespace MassTransit.AutofacIntegration
{
    public static class ReceiveEndpointConfiguratorExtensions
    {
        /// <summary>
        /// Connects a consumer registered with <see cref="IContainerBuilderConfigurator.AddConsumer{TConsumer}"/>
        /// to the receive endpoint. The bus registration context comes from the container, so every
        /// message gets its own lifetime scope and a consumer resolved from it.
        /// </summary>
        public static void ConfigureConsumer<TConsumer>(this IReceiveEndpointConfigurator configurator,
            IComponentContext context, Action<IConsumerConfigurator<TConsumer>> configure = null)
            where TConsumer : class, IConsumer
        {
            if (configurator == null)
            {
                throw new ArgumentNullException(nameof(configurator));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var registration = context.Resolve<IBusRegistrationContext>();
            configurator.ConfigureConsumer(registration, configure);
        }
    }
}

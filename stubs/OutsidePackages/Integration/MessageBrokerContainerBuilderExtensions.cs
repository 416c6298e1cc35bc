// Stand-in for the unserved package Ixdalin.MessageBroker.Integration: only the members that src/ uses.
using System;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Ixdalin.MessageBroker.Integration.Configuration;
using Ixdalin.MessageBroker.Integration.Options;
using MassTransit;
using MassTransit.AutofacIntegration;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.MessageBroker.Integration
{
    public static class MessageBrokerContainerBuilderExtensions
    {
        /// <summary>
        /// Puts a MassTransit bus on RabbitMQ in the container: the bus (IBus, IBusControl),
        /// IPublishEndpoint, ISendEndpointProvider, the request clients and consumers that
        /// <paramref name="configuration"/> registers, and IBusRegistrationContext. The broker's
        /// address is read from the registered <see cref="MessageBrokerSettings"/> when the bus is
        /// created; without that registration development falls back to the defaults (localhost,
        /// guest) and any other environment fails. Nothing starts the bus here: MessageBrokerService
        /// does.
        /// </summary>
        public static ContainerBuilder AddMessageBroker(this ContainerBuilder builder,
            IMessageBrokerConfiguration configuration, bool isDevelopment)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            var services = new ServiceCollection();
            services.AddMassTransit(x =>
            {
                configuration.ConfigureContainer(new ContainerBuilderConfigurator(x));

                x.UsingRabbitMq((context, cfg) =>
                {
                    var componentContext = context.GetRequiredService<IComponentContext>();
                    var settings = GetSettings(componentContext, isDevelopment);

                    cfg.Host(settings.Host, (ushort)settings.Port, settings.VirtualHost, h =>
                    {
                        h.Username(settings.Username);
                        h.Password(settings.Password);
                    });

                    configuration.ConfigureEndpoints(componentContext, cfg);
                });
            });

            builder.Populate(services);
            return builder;
        }

        private static MessageBrokerSettings GetSettings(IComponentContext context, bool isDevelopment)
        {
            var settings = context.ResolveOptional<MessageBrokerSettings>();
            if (settings == null)
            {
                if (!isDevelopment)
                {
                    throw new InvalidOperationException(
                        $"No {nameof(MessageBrokerSettings)} is registered in the container.");
                }

                settings = new MessageBrokerSettings();
            }

            settings.ValidateOptions();
            return settings;
        }
    }
}

// Stand-in for the unserved package Ixdalin.MessageBroker.Integration (namespace .Services): only the members that src/ uses.
using System;
using System.Threading;
using System.Threading.Tasks;
using MassTransit;
using Microsoft.Extensions.Hosting;

namespace Ixdalin.MessageBroker.Integration.Services
{
    /// <summary>Starts the bus with the host and stops it when the host stops.</summary>
    public class MessageBrokerService : IHostedService
    {
        private readonly IBusControl _bus;

        public MessageBrokerService(IBusControl bus)
        {
            _bus = bus ?? throw new ArgumentNullException(nameof(bus));
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            return _bus.StartAsync(cancellationToken);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return _bus.StopAsync(cancellationToken);
        }
    }
}

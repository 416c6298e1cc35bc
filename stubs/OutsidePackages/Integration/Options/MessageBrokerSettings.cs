// Stand-in for the unserved package Ixdalin.MessageBroker.Integration (namespace .Options): only the members that src/ uses.
using System;

namespace Ixdalin.MessageBroker.Integration.Options
{
    /// <summary>Where the RabbitMQ broker is, bound from the section MessageBrokerSettings.</summary>
    public class MessageBrokerSettings
    {
        public string Host { get; set; } = "localhost";

        public int Port { get; set; } = 5672;

        public string VirtualHost { get; set; } = "/";

        public string Username { get; set; } = "guest";

        public string Password { get; set; } = "guest";

        /// <summary>Throws when the host is missing or the port is not a TCP port.</summary>
        public void ValidateOptions()
        {
            if (string.IsNullOrWhiteSpace(Host))
            {
                throw new InvalidOperationException($"{nameof(MessageBrokerSettings)}:{nameof(Host)} is not set.");
            }

            if (Port < 1 || Port > ushort.MaxValue)
            {
                throw new InvalidOperationException(
                    $"{nameof(MessageBrokerSettings)}:{nameof(Port)} {Port} is not between 1 and {ushort.MaxValue}.");
            }
        }
    }
}

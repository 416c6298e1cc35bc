/*
 * Handles version requests and version reports on the message bus. A send-version command is
 * answered by publishing this API's own version fact, built from the executing assembly. Every
 * version fact this consumer receives is mapped to a VersionDocument with AutoMapper and written
 * to the version store.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using MassTransit;
using Microsoft.Extensions.Logging;
using Ixdalin.MapView.Api.Application.Services.Versions;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Commands.Versions;
using Ixdalin.MessageBroker.Contracts.Facts.Versions;

namespace Ixdalin.MapView.Api.Consumers
{
    internal class VersionConsumer : IConsumer<ISendVersionCommand>, IConsumer<IVersionFact>
    {
        private readonly ILogger<VersionConsumer> _logger;
        private readonly IVersionStore _versionStore;
        private readonly IMapper _mapper;

        public VersionConsumer(ILogger<VersionConsumer> logger, IVersionStore versionStore, IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _versionStore = versionStore ?? throw new ArgumentNullException(nameof(versionStore));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task Consume(ConsumeContext<ISendVersionCommand> context)
        {
            // A null context or message is acknowledged without publishing anything.
            if (context?.Message == null)
            {
                return;
            }
            _logger.LogDebug("Received version request");
            // Within the ApiService, also publish the version fact so that the same backend logic can be reused to gather version and status info.
            await context.Publish(HandleMessage(context.Message));
        }

        /// <summary>
        /// The store update task is returned directly rather than awaited, so its failure surfaces
        /// to the caller of Consume.
        /// </summary>
        public Task Consume(ConsumeContext<IVersionFact> context)
        {
            if (context?.Message == null)
            {
                return Task.CompletedTask;
            }
            _logger.LogDebug("Received API/service version response");
            return HandleMessageAsync(context.Message);
        }

        /// <summary>
        /// The return type is IVersionFact, so Publish is inferred for that contract rather than
        /// for the private VersionFact class. Version comes from the assembly name, while
        /// ProductVersion is read from the file's version resource.
        /// </summary>
        private IVersionFact HandleMessage(ISendVersionCommand c)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var apiVersion = assembly.GetName().Version.ToString();
            var imageVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            return new VersionFact
            { 
                Id = "AccessManagementSystemMapViewApi",
                Name = ApiConstants.FullDisplayName,
                Description = "Provides services related to Map View for Access Management System.",
                IsApi = true,
                Version = apiVersion,
                ProductVersion = imageVersionInfo.ProductVersion
            };
        }

        private Task HandleMessageAsync(IVersionFact fact)
        {
            // AutoMapper needs a map from IVersionFact to VersionDocument configured; this class
            // does not define it.
            var document = _mapper.Map<IVersionFact, VersionDocument>(fact);
            return _versionStore.UpdateVersionAsync(document);
        }

        /// <summary>
        /// A private concrete type exists only so the command handler has an object to publish as
        /// IVersionFact.
        /// </summary>
        private class VersionFact : IVersionFact
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public bool IsApi { get; set; }
            public string Version { get; set; }
            public string ProductVersion { get; set; }
        }
    }
}

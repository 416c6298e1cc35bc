using Autofac;
using Ixdalin.Ace.Hosting.Configuration;
using Ixdalin.MapView.Api.Application.Services;
using Ixdalin.MapView.Api.Application.Services.AccessEvents;
using Ixdalin.MapView.Api.Application.Services.AreaTypes;
using Ixdalin.MapView.Api.Application.Services.Areas;
using Ixdalin.MapView.Api.Application.Services.CommandTypes;
using Ixdalin.MapView.Api.Application.Services.Commands;
using Ixdalin.MapView.Api.Application.Services.CredentialHolders;
using Ixdalin.MapView.Api.Application.Services.DeviceTypes;
using Ixdalin.MapView.Api.Application.Services.Devices;
using Ixdalin.MapView.Api.Application.Services.Domains;
using Ixdalin.MapView.Api.Application.Services.EventTypes;
using Ixdalin.MapView.Api.Application.Services.Maps;
using Ixdalin.MapView.Api.Application.Services.Policies;
using Ixdalin.MapView.Api.Application.Services.Sessions;
using Ixdalin.MapView.Api.Application.Services.StateTypes;
using Ixdalin.MapView.Api.Application.Services.States;
using Ixdalin.MapView.Api.Application.Services.SwipeTickerConfig;
using Ixdalin.MapView.Api.Application.Services.ThreatLevels;
using Ixdalin.MapView.Api.Application.Services.Versions;

namespace Ixdalin.MapView.Api.Infrastructure.AutofacModules
{
    /// <summary>
    /// Registers the services, providers, stores and repositories of the map view API under their
    /// interfaces. The version store, the client context repository and the access events
    /// transformer keep state for the whole process; the domain execution service keeps the state
    /// of one paging run, so every consumer gets its own.
    /// </summary>
    internal class MapViewModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<VersionStore>().As<IVersionStore>().SingleInstance();
            builder.RegisterType<ClientContextRepository>().As<IClientContextRepository>().SingleInstance();
            builder.RegisterType<AccessEventsTransformer>().As<IAccessEventsTransformer>().SingleInstance();

            builder.RegisterType<DomainsService>().As<IDomainsService>();
            builder.RegisterType<DomainCursorService>().As<IDomainCursorService>();
            builder.RegisterType<DomainExecutionService>().As<IDomainExecutionService>().InstancePerDependency();
            // The adapter implements the three interfaces it depends on, so it is registered only
            // under its own.
            builder.RegisterType<DomainsServiceAdapter>().As<IDomainsServiceAdapter>().InstancePerDependency();

            // Each paged provider is registered only under its paged interface, so that its inner
            // provider is the single-domain one.
            builder.RegisterType<DevicesProvider>().As<IDevicesProvider>();
            builder.RegisterType<PagedDevicesProvider>().As<IPagedDevicesProvider>();
            builder.RegisterType<AreasProvider>().As<IAreasProvider>();
            builder.RegisterType<PagedAreasProvider>().As<IPagedAreasProvider>();
            builder.RegisterType<CommandTypesProvider>().As<ICommandTypesProvider>();
            builder.RegisterType<PagedCommandTypesProvider>().As<IPagedCommandTypesProvider>();
            builder.RegisterType<EventTypesProvider>().As<IEventTypesProvider>();
            builder.RegisterType<PagedEventTypesProvider>().As<IPagedEventTypesProvider>();

            builder.RegisterType<AccessEventsProvider>().As<IAccessEventsProvider>();
            builder.RegisterType<AreaTypesProvider>().As<IAreaTypesProvider>();
            builder.RegisterType<CommandService>().As<ICommandService>();
            builder.RegisterType<CredentialHolderPhotosProvider>().As<ICredentialHolderPhotosProvider>();
            builder.RegisterType<DeviceTypesProvider>().As<IDeviceTypesProvider>();
            builder.RegisterType<DiscoveryService>().As<IDiscoveryService>();
            builder.RegisterType<EventMasker>().As<IEventMasker>();
            builder.RegisterType<SceneService>().As<ISceneService>();
            builder.RegisterType<SceneNodeService>().As<ISceneNodeService>();
            builder.RegisterType<SceneImageService>().As<ISceneImageService>();
            builder.RegisterType<AuthorizationProvider>().As<IAuthorizationProvider>();
            builder.RegisterType<UserService>().As<IUserService>();
            builder.RegisterType<StateTypeProvider>().As<IStateTypeProvider>();
            builder.RegisterType<StatesProvider>().As<IStatesProvider>();
            builder.RegisterType<SwipeTickerConfigService>().As<ISwipeTickerConfigService>();
            builder.RegisterType<ThreatLevelsProvider>().As<IThreatLevelsProvider>();

            builder.RegisterType<CultureProvider>().As<ICultureProvider>().SingleInstance();
        }
    }
}

/*
 * Registers one AutoMapper configuration, built from MapViewProfile alone, and one IMapper created
 * from it, both as single instances, so every class that asks for IMapper shares the same mapper.
 */
using Autofac;
using AutoMapper;
using Ixdalin.MapView.Api.Infrastructure.AutoMapper;

namespace Ixdalin.MapView.Api.Infrastructure.AutofacModules
{
    /// <summary>
    /// Registers the mapper configuration built from <see cref="MapViewProfile"/>, and the mapper.
    /// </summary>
    internal class AutoMapperModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(_ => new MapperConfiguration(config => config.AddProfile<MapViewProfile>()))
                .As<IConfigurationProvider>()
                .SingleInstance();
            // The mapper is resolved from the configuration registered above, so the profile is
            // compiled once per container.
            builder.Register(context => context.Resolve<IConfigurationProvider>().CreateMapper())
                .As<IMapper>()
                .SingleInstance();
        }
    }
}

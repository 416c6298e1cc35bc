/*
 * Sets up the web API. The host calls ConfigureServices, then ConfigureContainer, then Configure.
 * ConfigureOptions runs first inside ConfigureServices and fills MapViewApiOptions and
 * ApiSecretProvider, which the security and Swagger setup read next. The class also registers the
 * options objects and background services, builds the request pipeline and supplies the Serilog
 * setup that Program uses.
 */
using Autofac;
using Ixdalin.Ace.Core.Authentication;
using Ixdalin.Ace.Hosting.Authentication;
using Ixdalin.Ace.Hosting.Configuration;
using Ixdalin.Ace.Hosting.Constants;
using Ixdalin.Ace.Hosting.Middleware;
using Ixdalin.MapView.Api.Configuration;
using Ixdalin.MapView.Api.Infrastructure.AutofacModules;
using Ixdalin.MessageBroker.Integration;
using Ixdalin.MessageBroker.Integration.Options;
using Ixdalin.MessageBroker.Integration.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.Globalization;
using System.Threading;

namespace Ixdalin.MapView.Api
{
  internal class Startup
  {
    public Startup(IConfiguration configuration, IHostEnvironment environment)
    {
      Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
      CurrentEnvironment = environment ?? throw new ArgumentNullException(nameof(environment));
    }

    public IHostEnvironment CurrentEnvironment { get; set; }

    public IConfiguration Configuration { get; }

    /// <summary>
    /// The null! initializers only silence nullable warnings; both properties stay null until
    /// ConfigureOptions assigns them.
    /// </summary>
    public MapViewApiOptions MapViewApiOptions { get; private set; } = null!;

    public IApiSecretProvider ApiSecretProvider { get; set; } = null!;

    public virtual void ConfigureServices(IServiceCollection services)
    {
      ConfigureOptions(services);

      services.AddSignalRForMapView();
      services.AddVersioningForMapView();
      services.AddMvcForMapView();
      services.AddSecurityForMapView(MapViewApiOptions.AuthorityUrl!, ApiSecretProvider);
      services.AddSwaggerForMapView(MapViewApiOptions.AuthorityUrl!);
      
      // Hosted services start in registration order when the host starts.
      services.AddHostedService<MessageBrokerService>();
      services.AddHostedService<Services.VersionRequestService>();
    }

    public virtual void ConfigureContainer(Autofac.ContainerBuilder builder)
    {
      builder.RegisterModule(new MapViewModule());
      builder.RegisterModule(new AutoMapperModule());

      // The flag passed here tells the message broker setup whether the environment is
      // Development.
      builder.AddMessageBroker(new MessageBrokerConfiguration(), CurrentEnvironment.IsDevelopment());
    }

    public virtual void Configure(IApplicationBuilder app, IHostEnvironment env,
      ICultureProvider cultureProvider, IApiVersionDescriptionProvider apiVersionProvider)
    {
      // The culture is set before any middleware is added, so it already applies when requests are
      // handled.
      ConfigureCulture(cultureProvider);

      if (!env.IsDevelopment())
      {
        app.UseHsts();
      }

      // Middleware order matters: host filtering and request logging come before Swagger and
      // routing, and authentication must follow UseRouting and precede authorization and the
      // endpoints.
      app.UseHttpsRedirection();
      app.UseMiddleware<HostFilteringMiddleware>();
      app.UseMiddleware<SerilogMiddleware>();

      app.UseSwaggerForMapView(apiVersionProvider);

      app.UseRouting();
      app.UseAuthentication();
      app.UseAuthorization();
      app.UseSignalRCoreForMapView();
      app.UseEndpoints(endpoints => { endpoints.MapControllers(); });
    }

    protected virtual void ConfigureOptions(IServiceCollection services)
    {
      // Validation is strict outside Development. The result is used without a null check, so the
      // HttpServer section must exist.
      var httpServerOptions = Configuration.GetSection("HttpServer").Get<HttpServerConfiguration>();
      httpServerOptions.ValidateConfiguration(!CurrentEnvironment.IsDevelopment());
      services.AddSingleton(httpServerOptions);

      // Options are read from the section named after ApiOptions, filled with defaults from the
      // HTTP server settings and API constants, and validated before they are registered.
      MapViewApiOptions = Configuration.GetSection(nameof(ApiOptions)).Get<MapViewApiOptions>();
      MapViewApiOptions.SetDefaultOptions(httpServerOptions, ApiConstants.Scope, ApiConstants.ApiDisplayName);
      MapViewApiOptions.ValidateOptions();
      services.AddSingleton(MapViewApiOptions);
      
      // The same instance is registered again under its base type, so consumers of either type
      // share one object.
      services.AddSingleton<ApiOptions>(MapViewApiOptions);
      
      var hostingOptions = Configuration.GetSection(nameof(HostingOptions)).Get<HostingOptions>();
      services.AddSingleton(hostingOptions);
     
      // Unlike the sections above, a missing MessageBrokerSettings section falls back to default
      // settings, which are still validated.
      var messageBrokerSettings = Configuration.GetSection(nameof(MessageBrokerSettings)).Get<MessageBrokerSettings>()
                                  ?? new MessageBrokerSettings();
      messageBrokerSettings.ValidateOptions();
      services.AddSingleton(messageBrokerSettings);
      
      // Built last because it needs the environment and both option objects; ConfigureServices
      // passes it to the security setup.
      ApiSecretProvider = new ApiSecretProvider(CurrentEnvironment, httpServerOptions, MapViewApiOptions);
    }

    protected virtual void ConfigureCulture(ICultureProvider cultureProvider)
    {
      // Applies the culture to the current thread and as the default for threads created later,
      // for both formatting and UI resources.
      var culture = cultureProvider.GetCulture();
      Thread.CurrentThread.CurrentCulture = culture;
      Thread.CurrentThread.CurrentUICulture = culture;
      CultureInfo.DefaultThreadCurrentCulture = culture;
      CultureInfo.DefaultThreadCurrentUICulture = culture;
    }

    /// <summary>
    /// Reads Serilog settings from configuration, then writes to a daily rolling file and the
    /// console with one shared template. A file also rolls once it reaches 100,000,000 bytes, and
    /// at most 7 files are kept.
    /// </summary>
    public static void ConfigureLogging(Microsoft.Extensions.Hosting.HostBuilderContext hostContext, LoggerConfiguration config)
    {
      const string outputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} {Level:u3} {Message:lj}{NewLine}{Exception}";

      config.ReadFrom.Configuration(hostContext.Configuration)
            .Enrich.FromLogContext()
            .WriteTo.File($"{PathConstants.LogPath}/{hostContext.HostingEnvironment.ApplicationName}-.log",
                          outputTemplate: outputTemplate,
                          fileSizeLimitBytes: 100000000,
                          rollingInterval: RollingInterval.Day,
                          rollOnFileSizeLimit: true,
                          retainedFileCountLimit: 7)
            .WriteTo.Console(outputTemplate: outputTemplate);
    }
  }
}

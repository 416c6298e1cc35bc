/*
 * Starts the API host. With --console it first allocates a console window, then builds and runs
 * the generic host. CreateHostBuilder picks the content root: the executable's folder when running
 * as a Windows service, otherwise the current directory. It also wires in Autofac, Kestrel, the
 * Startup class, layered configuration and Serilog.
 */
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Serilog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Configuration;

namespace Ixdalin.MapView.Api
{
  [ExcludeFromCodeCoverage]
  public static class Program
  {
    /// <summary>
    /// Win32 call that gives the process a new console; it is used only for the --console switch.
    /// </summary>
    [DllImport("kernel32.dll")]
    private static extern bool AllocConsole();

    public static Task Main(string[] args)
    {
      var isDebugMode = args.Contains("--console");

      if (isDebugMode)
        ConfigureConsole();

      var host = CreateHostBuilder(args)
        .Build();

      return host.RunAsync();
    }

    public static IHostBuilder CreateHostBuilder(string[] args)
    {
      var workingDirectory = Directory.GetCurrentDirectory();

      if (WindowsServiceHelpers.IsWindowsService())
      {
        // if the working directory is System32, all IO operations such as logging or reading configuration files will fail!
        // there is currently no other way to define a working directory from within the code
        var processModule = System.Diagnostics.Process.GetCurrentProcess().MainModule;
        workingDirectory = Path.GetDirectoryName(processModule.FileName);
      }
      else
      {
        // Reading the window height throws when no console is attached, and the catch then just
        // writes a note instead of setting the title.
        try
        {
          _ = Console.WindowHeight; // check if its a console, otherwise WinService will crash.
          Console.Title = typeof(Program).GetTypeInfo().Assembly.GetName().Name;
        }
        catch
        {
          Console.WriteLine("Console title cannot be set");
        }
      }

      // The environment comes from ASPNETCORE_ENVIRONMENT and falls back to Production when that
      // variable is unset.
      return Host.CreateDefaultBuilder(args)
        .UseEnvironment(Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? Environments.Production)
        .UseServiceProviderFactory(new AutofacServiceProviderFactory())
        .ConfigureWebHostDefaults(config =>
        {
          config.ConfigureKestrel(options => ConfigureHost.ConfigureKestrel(options)).UseStartup<Startup>();
        })
        .ConfigureAppConfiguration((hostingContext, config) =>
        {
          // Sources are added in order, and later ones override earlier ones: base file,
          // environment file, user file, environment variables, then the command line. All three
          // files are optional and reload when changed.
          config.AddJsonFile("appsettings.json", true, true)
                .AddJsonFile($"appsettings.{hostingContext.HostingEnvironment.EnvironmentName}.json", true, true)
                .AddJsonFile("appsettings.User.json", true, true)
                .AddEnvironmentVariables()
                .AddCommandLine(args);
        })
        .UseContentRoot(workingDirectory)
        .UseSerilog(Startup.ConfigureLogging);
    }

    private static void ConfigureConsole()
    {
      AllocConsole();
    }
  }
}

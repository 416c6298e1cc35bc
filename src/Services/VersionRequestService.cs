/*
 * Background service that publishes a version request over MassTransit at intervals. ExecuteAsync
 * stores the stopping token and arms a one-shot timer for five seconds. Each timer callback
 * publishes the command and, unless stopping was requested, arms the timer again for five minutes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Commands.Versions;
using MassTransit;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Ixdalin.MapView.Api.Services
{
  internal class VersionRequestService : BackgroundService
  {
    private readonly ILogger<VersionRequestService> _logger;
    private readonly IPublishEndpoint _publisher;

    private CancellationToken _cancellationToken;
    private readonly Timer _timer;

    public VersionRequestService(ILogger<VersionRequestService> logger, IPublishEndpoint publishEndpoint)
    {
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _publisher = publishEndpoint ?? throw new ArgumentNullException(nameof(publishEndpoint));
      // Created disarmed: with due time and period both infinite, nothing runs until ExecuteAsync
      // starts the timer.
      _timer = new Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite);
    }

    /// <summary>
    /// Returns at once instead of looping, because the timer does all the work.
    /// </summary>
    protected override Task ExecuteAsync(CancellationToken cancellationToken)
    {
      _cancellationToken = cancellationToken;

      // run it after 5 sec.
      if (!cancellationToken.IsCancellationRequested)
        _timer.Change(5000, 0);

      return Task.CompletedTask;
    }

    private void TimerCallback(object c)
    {
      _logger.LogDebug("Requesting versions ...");

      // The publish task is not awaited, so a failure here never stops the timer from
      // rescheduling; a failed publish is logged.
      _publisher.Publish(new SendVersionCommand())
        .ContinueWith(t => _logger.LogWarning(t.Exception, "Failed to request versions"), TaskContinuationOptions.OnlyOnFaulted);

      // A period of 0 makes each schedule a single shot, so the next run (300000 ms, five minutes)
      // is set only when this callback reaches its end.
      if (!_cancellationToken.IsCancellationRequested)
        _timer.Change(300000, 0);
    }

    public override void Dispose()
    {
      _timer?.Dispose();

      base.Dispose();
    }

    private class SendVersionCommand : ISendVersionCommand
    {
      
    }
  }
}

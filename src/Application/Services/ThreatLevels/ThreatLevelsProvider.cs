/*
 * Fetches threat levels over the message broker on behalf of a user. Both public methods validate
 * their input and then share one private request routine. That routine sends either the id or the
 * active filter together with the user context, and maps the returned payloads to API models with
 * AutoMapper. An empty or missing reply becomes an empty result, while transport failures such as
 * timeouts are logged and rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ThreatLevels;
using MassTransit;
using Microsoft.Extensions.Logging;
using ThreatLevel = Ixdalin.MapView.Api.Models.ThreatLevel;

namespace Ixdalin.MapView.Api.Application.Services.ThreatLevels
{
    internal class ThreatLevelsProvider : IThreatLevelsProvider
    {
        private readonly ILogger<ThreatLevelsProvider> _logger;
        private readonly IRequestClient<IThreatLevelsRequest> _requestClient;
        private readonly IMapper _mapper;

        public ThreatLevelsProvider(
            ILogger<ThreatLevelsProvider> logger,
            IRequestClient<IThreatLevelsRequest> requestClient,
            IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task<ThreatLevel> GetAsync(
            string id,
            UserContext userContext)
        {
            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (userContext is null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // Looks up by id with no active filter, and returns the first mapped match, or the
            // default when the reply holds none.
            var threatLevels = await QueryThreatLevels(id, null, userContext);
            return threatLevels.FirstOrDefault();
        }

        public async Task<ThreatLevelQueryResponse> GetThreatLevelsAsync(
            ThreatLevelQuery query,
            UserContext userContext)
        {
            if (userContext is null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // Precondition: query must be non-null, because its IsActive flag is read without a
            // check; a null flag sends no active filter.
            var threatLevels = await QueryThreatLevels(null, query.IsActive, userContext);
            return new ThreatLevelQueryResponse
            {
                Results = threatLevels.ToList()
            };
        }

        private async Task<IEnumerable<ThreatLevel>> QueryThreatLevels(string threatLevelId, bool? isActive, UserContext userContext)
        {
            var request = new ThreatLevelsRequest
            {
                Id = threatLevelId,
                IsActive = isActive,
                UserContext = userContext
            };

            try
            {
                var response = await _requestClient.GetResponse<IThreatLevelsResponse>(request);

                // Each step here tolerates null, so a missing message or list falls through to the
                // empty array returned at the end.
                var threatLevels = response?.Message?.ThreatLevels?.ToList();
                if (threatLevels?.Count > 0)
                {
                    _logger.LogDebug("Received {0} threat levels", threatLevels.Count);
                    return _mapper.Map<List<Ixdalin.MessageBroker.Contracts.Payloads.ThreatLevel>, List<ThreatLevel>>(threatLevels);
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Failed to request threat levels");
                // Using throw; keeps the original stack trace, so callers still see the failure
                // after the warning is logged.
                throw;
            }

            return Array.Empty<ThreatLevel>();
        }

        /// <summary>
        /// This is the concrete message sent as IThreatLevelsRequest; GetThreatLevelsAsync leaves
        /// Id null and GetAsync leaves IsActive null.
        /// </summary>
        private class ThreatLevelsRequest : IThreatLevelsRequest
        {
            public string Id { get; set; }
            public bool? IsActive { get; set; }
            public UserContext UserContext { get; set; }
        }
    }
}

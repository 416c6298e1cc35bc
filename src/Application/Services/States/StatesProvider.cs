/*
 * Requests states over the message bus through a MassTransit request client and maps the reply to
 * a StateQueryResponse with AutoMapper. GetStatesAsync turns the query's source ids, state type
 * ids and paging values into a StatesRequest that carries the caller's user context. Failures are
 * logged and then rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.States;
using MassTransit;
using Microsoft.Extensions.Logging;
using StateType = Ixdalin.MapView.Api.Models.StateType;

namespace Ixdalin.MapView.Api.Application.Services.States
{
    /// <inheritdoc />
    internal class StatesProvider : IStatesProvider
    {
        private readonly ILogger<StatesProvider> _logger;
        private readonly IRequestClient<IStatesRequest> _requestClient;
        private readonly IMapper _mapper;

        /// <summary>
        ///     Initializes a new instance of the <see cref="StatesProvider" /> class.
        /// </summary>
        /// <param name="logger">An instance of <see cref="ILogger{TCategoryName}" />.</param>
        /// <param name="requestClient">The request client.</param>
        /// <param name="mapper">Auto mapper.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public StatesProvider(ILogger<StatesProvider> logger, IRequestClient<IStatesRequest> requestClient,
            IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <inheritdoc />
        public async Task<StateQueryResponse> GetStatesAsync(StateQuery query, UserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            var request = new StatesRequest
            {
                EntityIds = query.SourceIds?.ToList(),
                StateTypeIds = query.StateTypeIds?.ToList(),
                PagingRequest = new PagingRequest(query.Cursor, query.Limit),
                UserContext = userContext
            };

            try
            {
                // A bus timeout or a fault reply from the responder throws here and is caught
                // below.
                var response = await _requestClient.GetResponse<IStatesResponse>(request);

                return _mapper.Map<IStatesResponse, StateQueryResponse>(response.Message);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to request states");
                // A bare throw keeps the original exception and stack trace, so the warning only
                // adds a log entry.
                throw;
            }
        }

        /// <summary>
        /// Concrete type for the IStatesRequest contract; GetStatesAsync never sets
        /// IntegrationOnly, so it is sent as false.
        /// </summary>
        private class StatesRequest : IStatesRequest
        {
            /// <inheritdoc />
            public IList<string> EntityIds { get; set; }

            /// <inheritdoc />
            public IList<string> StateTypeIds { get; set; }

            /// <inheritdoc />
            public PagingRequest PagingRequest { get; set; }

            /// <inheritdoc />
            public UserContext UserContext { get; set; }

            /// <inheritdoc />
            public bool IntegrationOnly { get; set; }
        }
    }
}

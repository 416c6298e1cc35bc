/*
 * Fetches state types over the message bus through a MassTransit request client and converts the
 * replies into API models with AutoMapper. GetStateTypesAsync forwards a query's filters and
 * paging values. GetAsync asks for one state type by id. Both methods require a user context,
 * which travels inside the request. Both log and rethrow any failure in the request or the
 * mapping, so callers receive the original exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.StateTypes;
using MassTransit;
using Microsoft.Extensions.Logging;
using StateType = Ixdalin.MessageBroker.Contracts.Payloads.StateType;

namespace Ixdalin.MapView.Api.Application.Services.StateTypes
{
    /// <inheritdoc />
    internal class StateTypeProvider : IStateTypeProvider
    {
        private readonly ILogger<StateTypeProvider> _logger;
        private readonly IRequestClient<IStateTypesRequest> _requestClient;
        private readonly IMapper _mapper;

        /// <summary>
        ///     Initializes a new instance of the <see cref="StateTypeProvider" /> class.
        /// </summary>
        /// <param name="logger">An instance of <see cref="ILogger{TCategoryName}" />.</param>
        /// <param name="requestClient">The request client.</param>
        /// <param name="mapper">Auto mapper.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public StateTypeProvider(ILogger<StateTypeProvider> logger, IRequestClient<IStateTypesRequest> requestClient,
            IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <inheritdoc />
        public async Task<StateTypeQueryResponse> GetStateTypesAsync(StateTypeQuery query, UserContext userContext)
        {
            // The user context is checked first because every request carries it to the responder.
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            var request = new StateTypesRequest
            {
                Id = query.Id,
                Name = query.Name,
                Category = query.Category,
                Tag = query.Tag,
                PagingRequest = new PagingRequest(query.Cursor, query.Limit),
                UserContext = userContext
            };

            try
            {
                // GetResponse awaits the reply from the bus, and a timeout or a fault returned by
                // the responder surfaces here as an exception that the catch below handles.
                var response = await _requestClient.GetResponse<IStateTypesResponse>(request);

                // This relies on a map from IStateTypesResponse to StateTypeQueryResponse being
                // configured; if that map is missing, AutoMapper throws inside the try, and the
                // failure is logged like a bus failure.
                return _mapper.Map<IStateTypesResponse, StateTypeQueryResponse>(response.Message);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to request state types");
                // A bare throw keeps the original exception and stack trace, so the warning adds a
                // log entry without changing what the caller sees.
                throw;
            }
        }

        public async Task<Models.StateType> GetAsync(string id, UserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // An empty string is rejected just like null, and both are reported as
            // ArgumentNullException.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            // Only Id and UserContext are set, so Name, Category, Tag and PagingRequest are sent
            // as null.
            var request = new StateTypesRequest
            {
                Id = id,
                UserContext = userContext
            };

            try
            {
                var response = await _requestClient.GetResponse<IStateTypesResponse>(request);

                // SingleOrDefault yields null when nothing matches, and that null is handed to the
                // mapper; two or more matches throw InvalidOperationException, which is logged and
                // rethrown.
                return _mapper.Map<StateType, Models.StateType>(response.Message.StateTypes.SingleOrDefault());
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to request state type");
                throw;
            }
        }

        /// <summary>
        /// Concrete message type for the IStateTypesRequest contract, used only within this class.
        /// </summary>
        private class StateTypesRequest : IStateTypesRequest
        {
            /// <inheritdoc />
            public string Id { get; set; }

            /// <inheritdoc />
            public string Name { get; set; }

            /// <inheritdoc />
            public string Category { get; set; }

            /// <inheritdoc />
            public string Tag { get; set; }

            /// <inheritdoc />
            public UserContext UserContext { get; set; }

            /// <inheritdoc />
            public PagingRequest PagingRequest { get; set; }
        }
    }
}

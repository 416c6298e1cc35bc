/*
 * Carries out scene operations for the API by sending MassTransit requests, with one request
 * client per contract: query, add, update and delete. Each operation builds a private mutable
 * request class from the API models and the caller's user context. Queries map the IScenesResponse
 * through AutoMapper and rethrow after logging, while GetByIdAsync wraps a query in an
 * OperationResult and reports failures instead of throwing. Create, update, set-home and delete
 * each expect either an ISceneModifiedResponse or an IErrorResponse, and turn the latter into a
 * failure result with its message and code. SetHomeSceneAsync first loads the scene through
 * GetByIdAsync, then resends all of its properties with IsHome set to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Scenes;
using MassTransit;
using Microsoft.Extensions.Logging;
using SceneInfo = Ixdalin.MapView.Api.Models.SceneInfo;

namespace Ixdalin.MapView.Api.Application.Services.Maps
{
    /// <inheritdoc cref="ISceneService"/>
    internal class SceneService : ISceneService
    {
        private readonly ILogger<SceneService> _logger;
        /// <summary>
        /// Each client is bound to a single request contract, which is why four clients are
        /// injected rather than one.
        /// </summary>
        private readonly IRequestClient<IScenesRequest> _queryRequestClient;
        private readonly IRequestClient<IAddSceneRequest> _addRequestClient;
        private readonly IRequestClient<IUpdateSceneRequest> _updateRequestClient;
        private readonly IRequestClient<IDeleteSceneRequest> _deleteRequestClient;
        private readonly IMapper _mapper;

        /// <summary>
        ///     Creates a new instance of <see cref="SceneService"/>
        /// </summary>
        /// <param name="logger">The logger</param>
        /// <param name="queryRequestClient">The request client used to send scenes query requests to the message broker</param>
        /// <param name="addRequestClient">The request client used to send scene add requests to the message broker</param>
        /// <param name="updateRequestClient">The request client used to send scene update requests to the message broker</param>
        /// <param name="deleteRequestClient">The request client used to send scene delete requests to the message broker</param>
        /// <param name="mapper">The mapper</param>
        public SceneService(ILogger<SceneService> logger,
            IRequestClient<IScenesRequest> queryRequestClient,
            IRequestClient<IAddSceneRequest> addRequestClient,
            IRequestClient<IUpdateSceneRequest> updateRequestClient,
            IRequestClient<IDeleteSceneRequest> deleteRequestClient,
            IMapper mapper)
        {
            // Every dependency is required; a null one fails at construction instead of on the
            // first call.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _queryRequestClient = queryRequestClient ?? throw new ArgumentNullException(nameof(queryRequestClient));
            _addRequestClient = addRequestClient ?? throw new ArgumentNullException(nameof(addRequestClient));
            _updateRequestClient = updateRequestClient ?? throw new ArgumentNullException(nameof(updateRequestClient));
            _deleteRequestClient = deleteRequestClient ?? throw new ArgumentNullException(nameof(deleteRequestClient));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <inheritdoc />
        public async Task<SceneQueryResponse> QueryScenesAsync(SceneQuery query, UserContext userContext)
        {
            if (userContext is null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // The include flags are copied as nullable values, so flags the caller left unset stay
            // null in the message rather than becoming false.
            var request = new ScenesRequest
            {
                Id = query.Id,
                Name = query.Name,
                IsHome = query.IsHome,
                IncludesScenes = query.IncludesScenes,
                IncludesSceneNodes = query.IncludesSceneNodes,
                IncludesSceneImages = query.IncludesSceneImages,
                UserContext = userContext
            };

            try
            {
                // Any failure, including a request timeout, is logged as an error here and then
                // rethrown, so callers see the original exception.
                var response = await _queryRequestClient.GetResponse<IScenesResponse>(request).ConfigureAwait(false);
                return _mapper.Map<IScenesResponse, SceneQueryResponse>(response.Message);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to request scenes");
                throw;
            }
        }

        /// <inheritdoc />
        public async Task<OperationResult<SceneInfo>> GetByIdAsync(int id, UserContext userContext)
        {
            // Only Id is set; the name, home and include filters stay null.
            var query = new SceneQuery { Id = id };

            try
            {
                // Exceptions from QueryScenesAsync, including a null userContext, are caught below
                // and turned into failure results, so a failed query is logged once there and
                // again here.
                var result = await QueryScenesAsync(query, userContext).ConfigureAwait(false);
                // When no scene has the id, FirstOrDefault gives null, producing a success result
                // whose Entity is null; callers must check it, as SetHomeSceneAsync does.
                return OperationResult<SceneInfo>.SuccessResult(result.Scenes.FirstOrDefault());
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error while requesting scene by id");
                // A timeout gets HTTP 408 as its error code; any other exception gets a failure
                // result with no explicit code.
                return e is RequestTimeoutException
                    ? OperationResult<SceneInfo>.FailureResult(e.Message, (int)System.Net.HttpStatusCode.RequestTimeout)
                    : OperationResult<SceneInfo>.FailureResult(e.Message);
            }
        }

        /// <inheritdoc />
        public async Task<OperationResult<SceneInfo>> CreateSceneAsync(SceneInfo sceneInfo,
            string clientId,
            UserContext userContext)
        {
            if (sceneInfo is null)
            {
                throw new ArgumentNullException(nameof(sceneInfo));
            }

            if (userContext is null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // The client id is carried in the Context dictionary under
            // Constants.ClientIdentifierKey; a null clientId is stored there as a null value.
            var request = new AddSceneRequest
            {
                Name = sceneInfo.Name,
                Description = sceneInfo.Description,
                ParentSceneId = sceneInfo.ParentSceneId,
                IsHome = sceneInfo.IsHome,
                DivisionId = sceneInfo.DivisionId,
                Context = new Dictionary<string, string>
                {
                    {Constants.ClientIdentifierKey, clientId}
                },
                UserContext = userContext
            };

            // Asking for two response types yields one task per type, and only the task for the
            // type the responder actually sent completes successfully. A timeout or fault throws
            // from this await and is not caught in this method.
            var (result, error) = await _addRequestClient
                .GetResponse<ISceneModifiedResponse, IErrorResponse>(request)
                .ConfigureAwait(false);

            // The error task is checked first. If it completed successfully, the reply was an
            // IErrorResponse and its message and code become the failure result; otherwise the
            // result task is awaited.
            if (error.IsCompletedSuccessfully)
            {
                var errorResponse = await error.ConfigureAwait(false);
                return OperationResult<SceneInfo>.FailureResult(errorResponse.Message.ErrorMessage,
                    errorResponse.Message.ErrorCode);
            }

            var resultResponse = await result.ConfigureAwait(false);
            // The entity from the modified-scene reply is mapped back to the API SceneInfo, so
            // callers receive the stored state, not their input.
            var mappedResult = _mapper.Map<SceneInfo>(resultResponse.Message.Entity);

            return OperationResult<SceneInfo>.SuccessResult(mappedResult);
        }

        /// <inheritdoc />
        public async Task<OperationResult<SceneInfo>> UpdateSceneAsync(SceneInfo sceneInfo,
            string clientId,
            UserContext userContext)
        {
            if (sceneInfo is null)
            {
                throw new ArgumentNullException(nameof(sceneInfo));
            }

            if (userContext is null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // Every editable property is sent, not only the changed ones, along with the caller's
            // ConcurrencyToken passed through unchanged.
            var request = new UpdateSceneRequest
            {
                Id = sceneInfo.Id,
                Name = sceneInfo.Name,
                Description = sceneInfo.Description,
                IsHome = sceneInfo.IsHome,
                ConcurrencyToken = sceneInfo.ConcurrencyToken,
                ParentSceneId = sceneInfo.ParentSceneId,
                DivisionId = sceneInfo.DivisionId,
                Context = new Dictionary<string, string>
                {
                    {Constants.ClientIdentifierKey, clientId}
                },
                UserContext = userContext
            };

            // Replies are handled the same way as in CreateSceneAsync: an error reply becomes a
            // failure result, and a modified-scene reply becomes a mapped success.
            var (result, error) = await _updateRequestClient
                .GetResponse<ISceneModifiedResponse, IErrorResponse>(request)
                .ConfigureAwait(false);

            if (error.IsCompletedSuccessfully)
            {
                var errorResponse = await error.ConfigureAwait(false);
                return OperationResult<SceneInfo>.FailureResult(errorResponse.Message.ErrorMessage,
                    errorResponse.Message.ErrorCode);
            }

            var resultResponse = await result.ConfigureAwait(false);
            var mappedResult = _mapper.Map<SceneInfo>(resultResponse.Message.Entity);

            return OperationResult<SceneInfo>.SuccessResult(mappedResult);
        }

        /// <inheritdoc />
        public async Task<OperationResult<SceneInfo>> SetHomeSceneAsync(int id,
            string clientId,
            UserContext userContext)
        {
            if (userContext is null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // First ensure the necessary scene, which must exist
            var getResult = await GetByIdAsync(id, userContext).ConfigureAwait(false);
            // GetByIdAsync does not throw for query failures, so its message and code, including
            // 408 on timeout, are passed on as they are.
            if (!getResult.IsSuccess)
            {
                return OperationResult<SceneInfo>.FailureResult(getResult.ErrorMessage, getResult.ErrorCode);
            }

            var scene = getResult.Entity;
            // A successful load that found no matching scene is reported as a failure with no
            // explicit code.
            if (scene is null)
            {
                return OperationResult<SceneInfo>.FailureResult("Could not load scene");
            }

            // Send a general scene update request, containing all (unchanged) scene properties and isHome = true
            var request = new UpdateSceneRequest
            {
                Id = id,
                Name = scene.Name,
                Description = scene.Description,
                IsHome = true,
                ConcurrencyToken = scene.ConcurrencyToken,
                ParentSceneId = scene.ParentSceneId,
                DivisionId = scene.DivisionId,
                Context = new Dictionary<string, string>
                {
                    {Constants.ClientIdentifierKey, clientId}
                },
                UserContext = userContext
            };

            // The name, description, parent, division and concurrency token all come from the
            // freshly loaded scene, so only IsHome differs from what the query returned.
            var (result, error) = await _updateRequestClient
                .GetResponse<ISceneModifiedResponse, IErrorResponse>(request)
                .ConfigureAwait(false);

            // An error reply takes precedence; its message and code become the failure result,
            // just as in the other modifying methods.
            if (error.IsCompletedSuccessfully)
            {
                var errorResponse = await error.ConfigureAwait(false);
                return OperationResult<SceneInfo>.FailureResult(errorResponse.Message.ErrorMessage,
                    errorResponse.Message.ErrorCode);
            }

            var resultResponse = await result.ConfigureAwait(false);
            var mappedResult = _mapper.Map<SceneInfo>(resultResponse.Message.Entity);

            return OperationResult<SceneInfo>.SuccessResult(mappedResult);
        }

        /// <inheritdoc />
        public async Task<OperationResult<SceneInfo>> DeleteSceneAsync(int id,
            byte[] concurrencyToken,
            string clientId,
            UserContext userContext)
        {
            if (userContext is null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            // Only the id, the caller's concurrency token and the client id context are sent; no
            // other scene properties are needed for a delete.
            var request = new DeleteSceneRequest
            {
                Id = id,
                ConcurrencyToken = concurrencyToken,
                Context = new Dictionary<string, string>
                {
                    {Constants.ClientIdentifierKey, clientId}
                },
                UserContext = userContext
            };

            var (result, error) = await _deleteRequestClient
                .GetResponse<ISceneModifiedResponse, IErrorResponse>(request)
                .ConfigureAwait(false);

            // An error reply is turned into a failure result carrying its message and code.
            if (error.IsCompletedSuccessfully)
            {
                var errorResponse = await error.ConfigureAwait(false);
                return OperationResult<SceneInfo>.FailureResult(errorResponse.Message.ErrorMessage,
                    errorResponse.Message.ErrorCode);
            }

            var resultResponse = await result.ConfigureAwait(false);
            // The reply type for a delete is also ISceneModifiedResponse, so a successful delete
            // returns a mapped SceneInfo.
            var mappedResult = _mapper.Map<SceneInfo>(resultResponse.Message.Entity);

            return OperationResult<SceneInfo>.SuccessResult(mappedResult);
        }

        /// <summary>
        /// Every filter and include flag is nullable, so anything the caller does not set is sent
        /// as null.
        /// </summary>
        private class ScenesRequest : IScenesRequest
        {
            /// <inheritdoc />
            public int? Id { get; set; }

            /// <inheritdoc />
            public string Name { get; set; }

            /// <inheritdoc />
            public bool? IsHome { get; set; }

            /// <inheritdoc />
            public bool? IncludesScenes { get; set; }

            /// <inheritdoc />
            public bool? IncludesSceneNodes { get; set; }

            /// <inheritdoc />
            public bool? IncludesSceneImages { get; set; }

            /// <inheritdoc />
            public UserContext UserContext { get; set; }
        }

        /// <summary>
        /// Has no Id or ConcurrencyToken, and IsHome is a plain bool, so it is always sent,
        /// defaulting to false.
        /// </summary>
        private class AddSceneRequest : IAddSceneRequest
        {
            /// <inheritdoc />
            public string Name { get; set; }

            /// <inheritdoc />
            public string Description { get; set; }

            /// <inheritdoc />
            public int? ParentSceneId { get; set; }

            /// <inheritdoc />
            public bool IsHome { get; set; }

            /// <inheritdoc />
            public string DivisionId { get; set; }

            /// <inheritdoc />
            public UserContext UserContext { get; set; }

            /// <inheritdoc />
            public IDictionary<string, string> Context { get; set; }
        }

        /// <summary>
        /// Carries the full set of editable properties plus Id and ConcurrencyToken; both
        /// UpdateSceneAsync and SetHomeSceneAsync fill every field.
        /// </summary>
        private class UpdateSceneRequest : IUpdateSceneRequest
        {
            /// <inheritdoc />
            public int Id { get; set; }

            /// <inheritdoc />
            public string Name { get; set; }

            /// <inheritdoc />
            public string Description { get; set; }

            /// <inheritdoc />
            public bool IsHome { get; set; }

            /// <inheritdoc />
            public byte[] ConcurrencyToken { get; set; }

            /// <inheritdoc />
            public int? ParentSceneId { get; set; }

            /// <inheritdoc />
            public string DivisionId { get; set; }

            /// <inheritdoc />
            public UserContext UserContext { get; set; }

            /// <inheritdoc />
            public IDictionary<string, string> Context { get; set; }
        }

        /// <summary>
        /// Holds only the identity, the concurrency token, the user context and the client id
        /// context needed to delete a scene.
        /// </summary>
        private class DeleteSceneRequest : IDeleteSceneRequest
        {
            /// <inheritdoc />
            public int Id { get; set; }

            /// <inheritdoc />
            public byte[] ConcurrencyToken { get; set; }

            /// <inheritdoc />
            public UserContext UserContext { get; set; }

            /// <inheritdoc />
            public IDictionary<string, string> Context { get; set; }
        }
    }
}

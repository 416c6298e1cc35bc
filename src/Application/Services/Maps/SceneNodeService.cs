using AutoMapper;
using MassTransit;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using Ixdalin.MessageBroker.Contracts.RequestResponse.SceneNodes;
using SceneNodeInfo = Ixdalin.MapView.Api.Models.SceneNodeInfo;

namespace Ixdalin.MapView.Api.Application.Services.Maps
{
    internal class SceneNodeService : ISceneNodeService
    {
        private readonly ILogger<SceneNodeService> _logger;
        private readonly IRequestClient<ISceneNodesRequest> _queryRequestClient;
        private readonly IRequestClient<IAddSceneNodeRequest> _addRequestClient;
        private readonly IRequestClient<IUpdateSceneNodeRequest> _updateRequestClient;
        private readonly IRequestClient<IDeleteSceneNodeRequest> _deleteRequestClient;
        private readonly IMapper _mapper;

        public SceneNodeService(
            ILogger<SceneNodeService> logger,
            IRequestClient<ISceneNodesRequest> queryRequestClient,
            IRequestClient<IAddSceneNodeRequest> addRequestClient,
            IRequestClient<IUpdateSceneNodeRequest> updateRequestClient,
            IRequestClient<IDeleteSceneNodeRequest> deleteRequestClient,
            IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _queryRequestClient = queryRequestClient ?? throw new ArgumentNullException(nameof(queryRequestClient));
            _addRequestClient = addRequestClient ?? throw new ArgumentNullException(nameof(addRequestClient));
            _updateRequestClient = updateRequestClient ?? throw new ArgumentNullException(nameof(updateRequestClient));
            _deleteRequestClient = deleteRequestClient ?? throw new ArgumentNullException(nameof(deleteRequestClient));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task<SceneNodeQueryResponse> QueryAsync(SceneNodeQuery query, UserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            var requestPayload = new SceneNodesRequest()
            {
                Id = query.Id,
                SceneId = query.SceneId,
                UserContext = userContext,
            };

            try
            {
                var response = await _queryRequestClient.GetResponse<ISceneNodesResponse>(requestPayload)
                    .ConfigureAwait(false);

                return _mapper.Map<ISceneNodesResponse, SceneNodeQueryResponse>(response.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to request scene nodes");
                throw;
            }
        }

        public async Task<OperationResult<SceneNodeInfo>> GetByIdAsync(int id, UserContext userContext)
        {
            var query = new SceneNodeQuery
            {
                Id = id,
            };

            try
            {
                var queryResult = await QueryAsync(query, userContext).ConfigureAwait(false);
                return OperationResult<SceneNodeInfo>.SuccessResult(queryResult.SceneNodes.FirstOrDefault());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while requesting scene node by id");
                return ex is RequestTimeoutException
                    ? OperationResult<SceneNodeInfo>.FailureResult(ex.Message, (int)System.Net.HttpStatusCode.RequestTimeout)
                    : OperationResult<SceneNodeInfo>.FailureResult(ex.Message);
            }
        }

        public async Task<OperationResult<SceneNodeInfo>> CreateAsync(SceneNodeInfo sceneNodeInfo, string clientId, UserContext userContext)
        {
            if (sceneNodeInfo == null)
            {
                throw new ArgumentNullException(nameof(sceneNodeInfo));
            }

            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            var requestPayload = new AddSceneNodeRequest()
            {
                SceneId = sceneNodeInfo.SceneId,
                ModuleNodeId = sceneNodeInfo.ModuleNodeId,
                ModuleId = sceneNodeInfo.ModuleId,
                Name = sceneNodeInfo.Name,
                Description = sceneNodeInfo.Description,
                JsonProperties = sceneNodeInfo.JsonProperties,
                UserContext = userContext,
                Context = new Dictionary<string, string>
                {
                    [Constants.ClientIdentifierKey] = clientId
                }
            };

            var (success, failure) = await _addRequestClient.GetResponse<ISceneNodeModifiedResponse, IErrorResponse>(requestPayload)
                .ConfigureAwait(false);

            if (failure.IsCompletedSuccessfully)
            {
                var response = await failure.ConfigureAwait(false);
                return OperationResult<SceneNodeInfo>.FailureResult(response.Message.ErrorMessage, response.Message.ErrorCode);
            }

            var result = await success.ConfigureAwait(false);
            var mappedSceneNode = _mapper.Map<SceneNodeInfo>(result.Message.Entity);
            return OperationResult<SceneNodeInfo>.SuccessResult(mappedSceneNode);
        }

        public async Task<OperationResult<SceneNodeInfo>> UpdateAsync(SceneNodeInfo sceneNodeInfo, string clientId, UserContext userContext)
        {
            if (sceneNodeInfo == null)
            {
                throw new ArgumentNullException(nameof(sceneNodeInfo));
            }

            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            var requestPayload = new UpdateSceneNodeRequest()
            {
                Id = sceneNodeInfo.Id,
                SceneId = sceneNodeInfo.SceneId,
                ModuleNodeId = sceneNodeInfo.ModuleNodeId,
                ModuleId = sceneNodeInfo.ModuleId,
                Name = sceneNodeInfo.Name,
                Description = sceneNodeInfo.Description,
                JsonProperties = sceneNodeInfo.JsonProperties,
                ConcurrencyToken = sceneNodeInfo.ConcurrencyToken,
                UserContext = userContext,
                Context = new Dictionary<string, string>
                {
                    [Constants.ClientIdentifierKey] = clientId
                }
            };

            var (success, failure) = await _updateRequestClient.GetResponse<ISceneNodeModifiedResponse, IErrorResponse>(requestPayload)
                .ConfigureAwait(false);

            if (failure.IsCompletedSuccessfully)
            {
                var response = await failure.ConfigureAwait(false);
                return OperationResult<SceneNodeInfo>.FailureResult(response.Message.ErrorMessage, response.Message.ErrorCode);
            }

            var result = await success.ConfigureAwait(false);
            var mappedSceneNode = _mapper.Map<SceneNodeInfo>(result.Message.Entity);
            return OperationResult<SceneNodeInfo>.SuccessResult(mappedSceneNode);
        }

        public async Task<OperationResult<SceneNodeInfo>> DeleteAsync(int sceneNodeId, string clientId, UserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }

            var sceneNodeResult = await GetByIdAsync(sceneNodeId, userContext).ConfigureAwait(false);

            if (!sceneNodeResult.IsSuccess)
            {
                return OperationResult<SceneNodeInfo>.FailureResult("Error while requesting scene node by id for deleting scene node.");
            }

            var sceneNode = sceneNodeResult.Entity;
            if (sceneNode == null)
            {
                return OperationResult<SceneNodeInfo>.FailureResult($"Scene node {sceneNodeId} not found.", (int)System.Net.HttpStatusCode.NotFound);
            }

            var requestPayload = new DeleteSceneNodeRequest()
            {
                Id = sceneNodeId,
                ConcurrencyToken = sceneNode.ConcurrencyToken,
                UserContext = userContext,
                Context = new Dictionary<string, string>
                {
                    [Constants.ClientIdentifierKey] = clientId
                }
            };

            var (success, failure) = await _deleteRequestClient.GetResponse<ISceneNodeModifiedResponse, IErrorResponse>(requestPayload)
                .ConfigureAwait(false);

            if (failure.IsCompletedSuccessfully)
            {
                var response = await failure.ConfigureAwait(false);
                return OperationResult<SceneNodeInfo>.FailureResult(response.Message.ErrorMessage, response.Message.ErrorCode);
            }

            var result = await success.ConfigureAwait(false);
            var mappedSceneNode = _mapper.Map<SceneNodeInfo>(result.Message.Entity);
            return OperationResult<SceneNodeInfo>.SuccessResult(mappedSceneNode);
        }

        private class SceneNodesRequest : ISceneNodesRequest
        {
            public int? Id { get; set; }

            public int? SceneId { get; set; }

            public UserContext UserContext { get; set; }
        }

        private class AddSceneNodeRequest : IAddSceneNodeRequest
        {
            public int SceneId { get; set; }

            public string ModuleNodeId { get; set; }

            public string ModuleId { get; set; }

            public string Name { get; set; }

            public string Description { get; set; }

            public string JsonProperties { get; set; }

            public UserContext UserContext { get; set; }

            public IDictionary<string, string> Context { get; set; }
        }

        private class UpdateSceneNodeRequest : IUpdateSceneNodeRequest
        {
            public int Id { get; set; }

            public int SceneId { get; set; }

            public string ModuleNodeId { get; set; }

            public string ModuleId { get; set; }

            public string Name { get; set; }

            public string Description { get; set; }

            public string JsonProperties { get; set; }

            public byte[] ConcurrencyToken { get; set; }

            public UserContext UserContext { get; set; }

            public IDictionary<string, string> Context { get; set; }
        }

        private class DeleteSceneNodeRequest : IDeleteSceneNodeRequest
        {
            public int Id { get; set; }

            public byte[] ConcurrencyToken { get; set; }

            public UserContext UserContext { get; set; }

            public IDictionary<string, string> Context { get; set; }
        }
    }
}

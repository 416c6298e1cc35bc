using AutoMapper;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using Ixdalin.MessageBroker.Contracts.RequestResponse.SceneImages;
using MassTransit;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SceneImageInfo = Ixdalin.MapView.Api.Models.SceneImageInfo;


namespace Ixdalin.MapView.Api.Application.Services.Maps
{
    /// <summary>
    /// Sends scene image list, add and replace requests over the bus with the caller's user context
    /// and turns the replies into API models.
    /// </summary>
    internal class SceneImageService : ISceneImageService
    {
        private readonly ILogger<SceneImageService> _logger;
        private readonly IRequestClient<ISceneImagesRequest> _queryRequestClient;
        private readonly IRequestClient<IAddSceneImageRequest> _addRequestClient;
        private readonly IRequestClient<IUpdateSceneImageRequest> _updateRequestClient;
        private readonly IMapper _mapper;
        public SceneImageService(
            ILogger<SceneImageService> logger,
            IRequestClient<ISceneImagesRequest> queryRequestClient, 
            IRequestClient<IAddSceneImageRequest> addRequestClient, 
            IRequestClient<IUpdateSceneImageRequest> updateRequestClient,
            IMapper mapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _queryRequestClient = queryRequestClient ?? throw new ArgumentNullException(nameof(queryRequestClient));
            _addRequestClient = addRequestClient ?? throw new ArgumentNullException(nameof(addRequestClient));
            _updateRequestClient = updateRequestClient ?? throw new ArgumentNullException(nameof(updateRequestClient));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task<SceneImageQueryResponse> QuerySceneImagesAsync(SceneImageQuery query, UserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }
            // The query argument is not null-checked; a null query throws NullReferenceException
            // here instead of ArgumentNullException.
            var request = new SceneImagesRequest
            {
                SceneId = query.SceneId,
                UserContext = userContext
            };
            // Unlike create and update, a query has no error reply type, so any failure, including
            // a request timeout, is logged here and rethrown to the caller.
            try
            {
                var response = await _queryRequestClient
                    .GetResponse<ISceneImagesResponse>(request)
                    .ConfigureAwait(false);
                return _mapper.Map<SceneImageQueryResponse>(response.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to request scene images.");
                throw;
            }
        }
        public async Task<OperationResult<SceneImageInfo>> CreateAsync(SceneImageInfo sceneImageInfo, string clientId, UserContext userContext)
        {
            if (sceneImageInfo == null)
            {
                throw new ArgumentNullException(nameof(sceneImageInfo));
            }
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }
            var request = new AddSceneImageRequest
            {
                SceneId = sceneImageInfo.SceneId,
                ContentType = sceneImageInfo.ContentType,
                Image = sceneImageInfo.Image,
                FileName = sceneImageInfo.FileName,
                UserContext = userContext,
                Context = new Dictionary<string, string>
                {
                    { Constants.ClientIdentifierKey, clientId }
                }
            };
            var (responseTask, errorTask) = await _addRequestClient
                .GetResponse<ISceneImageModifiedResponse, IErrorResponse>(request)
                .ConfigureAwait(false);
            // With two response types MassTransit completes whichever task matches the reply and
            // cancels the other, so checking the error task first picks the error branch; a
            // timeout or fault makes the await above throw instead of reaching here.
            if (errorTask.IsCompletedSuccessfully)
            {
                var errorResponse = await errorTask.ConfigureAwait(false);
                return OperationResult<SceneImageInfo>.FailureResult(errorResponse.Message.ErrorMessage, errorResponse.Message.ErrorCode);
            }
            // Reached only when no error reply arrived, so this task holds the modified response;
            // awaiting it again does not resend the request.
            var response = await responseTask.ConfigureAwait(false);
            var result = _mapper.Map<SceneImageInfo>(response.Message.Entity);
            return OperationResult<SceneImageInfo>.SuccessResult(result);
        }

        public async Task<OperationResult<SceneImageInfo>> UpdateAsync(SceneImageInfo sceneImageInfo, string clientId, UserContext userContext)
        {
            if (sceneImageInfo == null)
            {
                throw new ArgumentNullException(nameof(sceneImageInfo));
            }
            if (userContext == null)
            {
                throw new ArgumentNullException(nameof(userContext));
            }
            var request = new UpdateSceneImageRequest
            {
                SceneId = sceneImageInfo.SceneId,
                ContentType = sceneImageInfo.ContentType,
                Image = sceneImageInfo.Image,
                FileName = sceneImageInfo.FileName,
                ConcurrencyToken = sceneImageInfo.ConcurrencyToken,
                UserContext = userContext,
                Context = new Dictionary<string, string>
                {
                    { Constants.ClientIdentifierKey, clientId }
                }
            };
            var (responseTask, errorTask) = await _updateRequestClient
                .GetResponse<ISceneImageModifiedResponse, IErrorResponse>(request)
                .ConfigureAwait(false);
            // Same rule as in CreateAsync: an error reply is returned as a failure result with the
            // bus error code, not thrown.
            if (errorTask.IsCompletedSuccessfully)
            {
                var errorResponse = await errorTask.ConfigureAwait(false);
                return OperationResult<SceneImageInfo>.FailureResult(errorResponse.Message.ErrorMessage, errorResponse.Message.ErrorCode);
            }
            var response = await responseTask.ConfigureAwait(false);
            var result = _mapper.Map<SceneImageInfo>(response.Message.Entity);
            return OperationResult<SceneImageInfo>.SuccessResult(result);
        }
        /// <summary>
        /// These private classes are the message bodies; MassTransit sends them under the contract
        /// interfaces they implement.
        /// </summary>
        private class SceneImagesRequest : ISceneImagesRequest
        {
            /// <summary>
            /// Nullable here although the add and update requests use a plain int.
            /// </summary>
            public int? SceneId { get; set; }
            public UserContext UserContext { get; set; }
        }

        private class AddSceneImageRequest : IAddSceneImageRequest
        {
            public int SceneId { get; set; }
            public string ContentType { get; set; }
            public byte[] Image { get; set; }
            public string FileName { get; set; }
            public UserContext UserContext { get; set; }
            public IDictionary<string, string> Context { get; set; }
        }

        private class UpdateSceneImageRequest : IUpdateSceneImageRequest
        {
            public int SceneId { get; set; }
            public string ContentType { get; set; }
            public byte[] Image { get; set; }
            public string FileName { get; set; }
            public byte[] ConcurrencyToken { get; set; }
            public UserContext UserContext { get; set; }
            public IDictionary<string, string> Context { get; set; }
        }
    }
}

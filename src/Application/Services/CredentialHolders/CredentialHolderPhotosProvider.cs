/*
 * Requests a credential holder's image over the bus, passing the caller's size bounds and user
 * context, and wraps the returned bytes with the holder id in a CredentialHolderPhoto. When the
 * reply carries no image data, the method returns null instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CardHolderImages;
using MassTransit;
using Microsoft.Extensions.Logging;

namespace Ixdalin.MapView.Api.Application.Services.CredentialHolders
{
    internal class CredentialHolderPhotosProvider : ICredentialHolderPhotosProvider
    {
        private readonly ILogger<CredentialHolderPhotosProvider> _logger;
        private readonly IRequestClient<ICredentialHolderImageRequest> _requestClient;

        public CredentialHolderPhotosProvider(ILogger<CredentialHolderPhotosProvider> logger, IRequestClient<ICredentialHolderImageRequest> requestClient)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _requestClient = requestClient ?? throw new ArgumentNullException(nameof(requestClient));
        }

        /// <inheritdoc />
        public async Task<CredentialHolderPhoto> GetCredentialHolderPhotoAsync(string credentialHolderId, int maxWidth, int maxHeight, UserContext userContext)
        {
            // maxWidth and maxHeight are always sent as values, even though the message type
            // allows them to be null.
            var query = new CredentialHolderImageRequest
            {
                CredentialHolderId = credentialHolderId,
                UserContext = userContext,
                MaxHeight = maxHeight,
                MaxWidth = maxWidth
            };

            var response = await _requestClient.GetResponse<ICredentialHolderImageResponse>(query);

            var imageBytes = response?.Message?.Image?.ImageData;

            // A missing response, message, image or image data all end here, so callers must
            // handle a null photo.
            if (imageBytes == null)
            {
                return null;
            }

            return new CredentialHolderPhoto
            {
                CredentialHolderId = credentialHolderId,
                Image = imageBytes
            };
        }

        private class CredentialHolderImageRequest : ICredentialHolderImageRequest
        {
            /// <summary>
            /// DomainId is the same fixed value on every request and is never taken from the
            /// caller.
            /// </summary>
            public string DomainId { get; } = "ACE";

            public string CredentialHolderId { get; set; }

            public UserContext UserContext { get; set; }

            public int? MaxWidth { get; set; }

            public int? MaxHeight { get; set; }
        }
    }
}

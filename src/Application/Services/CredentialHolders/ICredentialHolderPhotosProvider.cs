/*
 * Contract for fetching a credential holder's photo, limited to a maximum width and height, for a
 * given user context.
 */
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;


namespace Ixdalin.MapView.Api.Application.Services.CredentialHolders
{
    public interface ICredentialHolderPhotosProvider
    {
        Task<CredentialHolderPhoto> GetCredentialHolderPhotoAsync(string credentialHolderId, int maxWidth, int maxHeight, UserContext userContext);
    }
}

// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.RequestResponse.CardHolderImages;

public interface ICredentialHolderImageRequest
{
    string DomainId { get; }
    string CredentialHolderId { get; }
    UserContext UserContext { get; }
    int? MaxWidth { get; }
    int? MaxHeight { get; }
}

public interface ICredentialHolderImageResponse
{
    CredentialHolderImage Image { get; }
}

// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
namespace Ixdalin.MessageBroker.Contracts.RequestResponse;

public interface IErrorResponse
{
    string ErrorMessage { get; }
    int? ErrorCode { get; }
}

// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
namespace Ixdalin.MessageBroker.Contracts.Commands.Versions;

public interface ISendVersionCommand
{
}

// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
namespace Ixdalin.MessageBroker.Contracts.Facts.Versions;

public interface IVersionFact
{
    string Id { get; set; }
    string Name { get; set; }
    string Description { get; set; }
    bool IsApi { get; set; }
    string Version { get; set; }
    string ProductVersion { get; set; }
}

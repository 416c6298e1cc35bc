namespace Ixdalin.MapView.Api.Application.Services.CommandTypes
{
    /// <summary>
    /// Pages command types across every domain the user may access, with the same query as
    /// <see cref="ICommandTypesProvider"/>.
    /// </summary>
    public interface IPagedCommandTypesProvider : ICommandTypesProvider
    {
    }
}

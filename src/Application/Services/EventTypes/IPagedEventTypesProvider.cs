namespace Ixdalin.MapView.Api.Application.Services.EventTypes
{
    /// <summary>
    /// Pages event types across every domain the user may access, with the same query as
    /// <see cref="IEventTypesProvider"/>.
    /// </summary>
    public interface IPagedEventTypesProvider : IEventTypesProvider
    {
    }
}

namespace Ixdalin.MapView.Api.Application.Services.Areas
{
    /// <summary>
    /// Pages areas across every domain the user may access, with the same query as
    /// <see cref="IAreasProvider"/>.
    /// </summary>
    public interface IPagedAreasProvider : IAreasProvider
    {
    }
}

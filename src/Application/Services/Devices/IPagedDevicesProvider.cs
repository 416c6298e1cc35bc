namespace Ixdalin.MapView.Api.Application.Services.Devices
{
    /// <summary>
    /// Pages devices across every domain the user may access, with the same query as
    /// <see cref="IDevicesProvider"/>.
    /// </summary>
    public interface IPagedDevicesProvider : IDevicesProvider
    {
    }
}

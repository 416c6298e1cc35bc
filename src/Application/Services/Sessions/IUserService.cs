/*
 * Contract that returns an AmsUser and takes no arguments.
 */
namespace Ixdalin.MapView.Api.Application.Services.Sessions
{
    public interface IUserService
    {
        AmsUser GetUser();
    }
}

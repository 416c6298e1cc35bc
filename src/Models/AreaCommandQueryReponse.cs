
/*
 * Reuses the device command query response shape for areas without adding any members.
 */
namespace Ixdalin.MapView.Api.Models
{
  public class AreaCommandQueryReponse : DeviceCommandQueryReponse
  {
    
  }
}

/*
 * Why an action is allowed or refused. Values are fixed numbers, but Newtonsoft writes them to
 * JSON as their names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Ixdalin.MapView.Api.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ReasonType
    {
        Allowed = 0,
        NotValidForDeviceType = 1,
        NotValidForConfiguration = 2,
        NotValidForDeviceState = 3,
        NoPermission = 4
    }
}

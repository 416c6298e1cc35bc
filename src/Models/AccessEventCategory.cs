/*
 * Category of an access event, written as its name in JSON. None marks types that have no
 * configured category.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Ixdalin.MapView.Api.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AccessEventCategory
    {
        None,

        Success,

        Warning,
        Error
    }
}

/*
 * Defines a fixed lookup table of access-control event types, each pairing an id held as a string
 * with a symbolic name and an AccessEventCategory. The entries are grouped by category, Success
 * first, then Warning, then Error, though nothing in this file depends on that order. The table is
 * exposed through a get-only property, but the value is an ordinary array, so every reader shares
 * the same instance.
 */
namespace Ixdalin.MapView.Api.Application.Services.AccessEvents
{
    using Ixdalin.MapView.Api.Models;

    /// <summary>
    /// Static and internal, so the table is reachable only from inside this assembly and needs no
    /// instance or dependency registration.
    /// </summary>
    internal static class AccessEventConstants
    {
        /// <summary>
        /// The initializer runs once, when the class is first used, and every later read returns
        /// that same array. Because the ids are strings rather than numbers, any comparison against
        /// them is a text comparison. An id that appears nowhere in this table has no name or
        /// category here. To add an event type, append another EventConfiguration with its id, name
        /// and category. To move an existing one to another category, change only its third
        /// argument.
        /// </summary>
        internal static EventConfiguration[] Configurations { get; } = new[]
        {
            new EventConfiguration("16777985", "ACS_ACCESS", AccessEventCategory.Success),
            new EventConfiguration("16778269", "ACS_CARD_REGISTERED", AccessEventCategory.Success),
            new EventConfiguration("16778267", "ACS_FINGER_ACCEPTION", AccessEventCategory.Success),
            new EventConfiguration("16777244", "ACS_CARD_COLLECT", AccessEventCategory.Success),
            new EventConfiguration("16777991", "ACS_ACCESS_TIMEOUT", AccessEventCategory.Warning),
            new EventConfiguration("16778497", "ACS_AREA_FULL", AccessEventCategory.Warning),
            new EventConfiguration("16777993", "ACS_ACCESS_GROUP_TIMEOUT", AccessEventCategory.Warning),
            new EventConfiguration("16778257", "ACS_FINGER_TIMEOUT", AccessEventCategory.Warning),
            new EventConfiguration("16778859", "ACS_BIO_VERIFY_ALARM_FINGER", AccessEventCategory.Warning),
            new EventConfiguration("16778858", "ACS_BIO_VERIFY_TIMEOUT", AccessEventCategory.Warning),
            new EventConfiguration("16778897", "ACS_BIO_VERIFY_NOMATCH", AccessEventCategory.Warning),
            new EventConfiguration("16779137", "ACS_HAND_VERIFY_NOMATCH", AccessEventCategory.Warning),
            new EventConfiguration("16779138", "ACS_HAND_VERIFY_TIMEOUT", AccessEventCategory.Warning),
            new EventConfiguration("16777995", "ACS_NO_ACCESS_TO_CONTROL", AccessEventCategory.Warning),
            new EventConfiguration("16778259", "ACS_DMS_TIMEOUT", AccessEventCategory.Warning),
            new EventConfiguration("16778276", "ACS_NO_PINCODE", AccessEventCategory.Warning),
            new EventConfiguration("16779520", "ACS_SECURITY_LEVEL_LOW", AccessEventCategory.Warning),
            new EventConfiguration("16777221", "ACS_LINE_OK", AccessEventCategory.Warning),
            new EventConfiguration("16777989", "ACS_ACCESS_ERROR", AccessEventCategory.Error),
            new EventConfiguration("16777994", "ACS_ACCESS_GROUP_ERROR", AccessEventCategory.Error),
            new EventConfiguration("16777988", "ACS_ACCESS_PINCODE_ALARM", AccessEventCategory.Error),
            new EventConfiguration("16778241", "ACS_CARD_CHECKSUM_ERROR", AccessEventCategory.Error),
            new EventConfiguration("16778242", "ACS_CARD_NO_MEMBERSHIP", AccessEventCategory.Error),
            new EventConfiguration("16778243", "ACS_CARD_WRONG_VERSION", AccessEventCategory.Error),
            new EventConfiguration("16778244", "ACS_CARD_BLACK_LIST", AccessEventCategory.Error),
            new EventConfiguration("16778245", "ACS_CARD_UNKNOWN", AccessEventCategory.Error),
            new EventConfiguration("16778246", "ACS_CARD_NOT_VALID", AccessEventCategory.Error),
            new EventConfiguration("16778247", "ACS_CARD_BLOCKED", AccessEventCategory.Error),
            new EventConfiguration("16778248", "ACS_CARD_NOT_AUTHORIZED", AccessEventCategory.Error),
            new EventConfiguration("16778249", "ACS_CARD_WRONG_AREA", AccessEventCategory.Error),
            new EventConfiguration("16778250", "ACS_CARD_IN_USE", AccessEventCategory.Error),
            new EventConfiguration("16778251", "ACS_CARD_ANTI_PASSBACK", AccessEventCategory.Error),
            new EventConfiguration("16778252", "ACS_CARD_TIMEMODEL", AccessEventCategory.Error),
            new EventConfiguration("16778253", "ACS_CARD_ATM_TIMEMODEL", AccessEventCategory.Error),
            new EventConfiguration("16778254", "ACS_PINCODE_ERROR", AccessEventCategory.Error),
            new EventConfiguration("16778255", "ACS_PINCODE_MULTI_ERROR", AccessEventCategory.Error),
            new EventConfiguration("16778256", "ACS_FINGER_DENIED", AccessEventCategory.Error),
            new EventConfiguration("16778268", "ACS_FINGER_NOACCEPTION", AccessEventCategory.Error),
            new EventConfiguration("16778274", "ACS_CARD_WRONG_ROUTE", AccessEventCategory.Error),
            new EventConfiguration("16778277", "ACS_CARD_WRONG_PARKINGAREA", AccessEventCategory.Error),
            new EventConfiguration("16778513", "ACS_VISITOR_TOO_LATE", AccessEventCategory.Error),
            new EventConfiguration("16778860", "ACS_BIO_VERIFY_DEVICE_ERROR", AccessEventCategory.Error),
            new EventConfiguration("16779140", "ACS_HAND_VERIFY_DEVICE_ERROR", AccessEventCategory.Error),
            new EventConfiguration("16778836", "ACS_OLS_ACCESS_DENIED", AccessEventCategory.Error),
            new EventConfiguration("16777222", "ACS_LINE_DOWN", AccessEventCategory.Error),
            new EventConfiguration("16778258", "ACS_DMS_DENIED", AccessEventCategory.Error),
            new EventConfiguration("16778270", "ACS_PINCODE_LOCKED", AccessEventCategory.Error),
            new EventConfiguration("16778840", "ACS_CARD_EXPIRED", AccessEventCategory.Error),
            new EventConfiguration("16778841", "ACS_CARD_NOT_YET_VALID", AccessEventCategory.Error),
            new EventConfiguration("16779141", "ACS_HAND_VERIFY_PROTOCOL_ERROR", AccessEventCategory.Error),
        };
    }

}

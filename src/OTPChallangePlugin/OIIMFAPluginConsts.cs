/*
 * Names the lookup keys for plugin settings. These are the section and plugin key used for nested
 * remote configuration, and the entry names read from either that configuration or the caller's
 * custom JSON dictionary. Size, minimum-size and title names are shared by both sources, so the
 * caller can override a configured value.
 */
namespace QuickBooks.AppShell.Plugins.OTPChallangePlugin
{
    class OIIMFAPluginConsts {
        public const string OIIMFASectionKey = "StepUp";
        public const string OIIMFAPluginKey = "OIIMFAPlugin";
        public const string OIIMFAPluginPreMFAWidthKey = "PreMFAWidth";
        public const string OIIMFAPluginMFAWidthKey = "MFAWidth";
        public const string OIIMFAPluginPreMFAHeightKey = "PreMFAHeight";
        public const string OIIMFAPluginMFAHeightKey = "MFAHeight";
        public const string OIIMFAPluginMinHeight = "MinHeight";
        public const string OIIMFAPluginMinWidth = "MinWidth";
        public const string OIIMFAPluginTitle = "Title";
        /// <summary>
        /// The adapter treats any value other than exactly "0" as required, so "false" still means
        /// required.
        /// </summary>
        public const string OIIAuthReqd = "AUTHREQD";
        public const string OIIRFAPreROARealmAbsent = "RFAPreROARealmAbsent";
        public const string OIIRFAPreROARealmPresent = "RFAPreROARealmPresent";
        public const string OIIMFARFAOfferingRoles = "OfferingRoles";
        public const string OIIMFARFAUrl = "RFAUrl";
        public const string OIIMFAWindowType = "WindowType";
        public const string OIIRFAShowRFA = "RFAShowRFA";
        /// <summary>
        /// The adapter reads this from the custom dictionary only and counts "1", in any case, as
        /// true.
        /// </summary>
        public const string OIIMFAIsCollectionOnly = "ICO";
        public const string OIIMFARFAShowEducationPopup = "RFAShowEducationPopUp";
        public const string OIIMFARFAPointOfNeed = "RFAPointOfNeed";

        public const string OIIPreROA = "PreRoa";
    }
}

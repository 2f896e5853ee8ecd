/*
 * JSON property names used by TabData's attributes, giving the payload keys for its two serialized
 * lists and for each list's status and warning code.
 */
namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    public class JSonConstants
    {
        public const string SybaseListInJSON = "sybaseListInJSON";
        public const string StatusCodeSybaseListInJSON = "statusCodeSybaseListInJSON";
        public const string WarningStatusCodeSybaseInJSON = "warningStatusCodeSybaseInJSON";

        public const string FDPListInJSON = "fDPListInJSON";
        public const string StatusCodeFDPListInJSON = "statusCodeFDPListInJSON";
        public const string WarningStatusCodeFDPInJSON = "warningStatusCodeFDPInJSON";


    }
}

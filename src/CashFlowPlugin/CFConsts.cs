/*
 * String constants naming settings under a base key and a cloud endpoint key. A default class
 * holds a help article id, a start address and a plugin version "2.0". A small value struct pairs
 * a string with a uint size.
 */
namespace QuickBooks.AppShell.Plugins.CashFlowPlugin
{
    public static class CFConsts
    {
        public const string DCEBaseKey = "CASH_FLOW";
        public const string DCEURLKey = "CASH_FLOW_PLUGIN_URL";
        public const string DCEHAPIDKey = "HAP_ID";
        public const string CFH_CLOUD_ERVICE_ENDPOINT = "QBDT_CFH_PLUGIN";
    }
    public static class CFDefaults
    {
        public const string HAP_ID = "article000750";
        public const string CFPLUGIN_URL = "https://qbdt-cashflowhub.example/qbdt-cashflow-hub-plugin/cashflowhub";
        public const string CFPLUGIN_PLUGIN_VERSION = "2.0";
    }
    /// <summary>
    /// Both fields are public and set independently. A default instance has a null string and a
    /// size of 0.
    /// </summary>
    public struct stXML
    {
      public string m_strData;
        public uint m_nSize;
    }
}

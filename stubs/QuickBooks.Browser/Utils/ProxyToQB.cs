// Stand-in for the AppShell host: the browser's proxy to QuickBooks' configuration.
namespace QuickBooks.Browser.Utils
{
    using StandIns;

    public partial class ProxyToQB
    {
        /// <summary>A DCE (dynamic configuration) value: [DCE:section] key.</summary>
        public string GetValueFromDCE(string section, string key)
        {
            return StandIn.Value("DCE:" + section, key);
        }

        /// <summary>A QBW.INI value: [INI:section] key. Returns the value's length (0: not set).</summary>
        public int GetValueFromINI(string section, string key, ref string value)
        {
            value = StandIn.Value("INI:" + section, key);
            return value.Length;
        }
    }
}

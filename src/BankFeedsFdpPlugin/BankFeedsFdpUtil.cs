/*
 * Reads host DCE settings through a new ProxyToQB on every call and answers whether widget payload
 * logging is on.
 */
using QuickBooks.Browser.Utils;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    public static class BankFeedsFdpUtil
    {
        public static string ReadHostConfig(string section, string key)
        {
            ProxyToQB qb = new ProxyToQB();
            return qb.GetValueFromDCE(section, key);
        }
        public static bool IsWidgetLoggingEnabled()
        {
            string section = "Online";
            string key = "EnableIDXWidgetLogging";
            string isEnabled = ReadHostConfig(section, key);
            // Only the exact string "1" turns logging on. Null, empty or any other value means
            // off.
            if (isEnabled == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}

/*
 * Static helpers that each create a fresh ProxyToQb, forward one request to the native host and
 * return its answer. Any exception is caught, logged with its full text and replaced by a fallback
 * value: false, an empty string or null, depending on the method.
 */
using System;
using System.Text;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;


namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    public static class CEFBrowserNativeBridge
    {
        /// <summary>
        /// Returns the proxy's result, or false if the proxy throws. isDelayed is passed through
        /// unchanged.
        /// </summary>
        public static Boolean ExecuteQBCommand(String qbcommand, bool isDelayed)
        {
            bool bReturnCode = false;

            try
            {
                ProxyToQb proxy = new ProxyToQb();
                bReturnCode = proxy.ProcessQBCommand(qbcommand, isDelayed);
                return bReturnCode;

            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("CEFBrowserNativeBridge:ExecuteQBCommand Exception occurred, qbcommand={0} trace={1}", qbcommand, ex.ToString()));
                return bReturnCode;
            }
        }

        public static String GetACEValue(String aceValue)
        {
            try
            {
                ProxyToQb proxy = new ProxyToQb();
                return proxy.GetACEVariableValue(aceValue);

            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("CEFBrowserNativeBridge:GetACEValue Exception occurred, trace={0}", ex.ToString()));
                return String.Empty;
            }
        }

        /// <summary>
        /// The proxy writes into the StringBuilder. isUserPreference selects the user preference
        /// read; otherwise the DB preference read is called with false as its third argument.
        /// Returns the written text, an empty string if nothing was written, or null on an
        /// exception.
        /// </summary>
        public static String ReadPreferenceValue(String preferenceName, Boolean isUserPreference)
        {
            try
            {
                var value = new StringBuilder();
                {
                    ProxyToQb proxy = new ProxyToQb();
                    if (isUserPreference == true)
                    {
                        proxy.GetUserDBPreferences(preferenceName, value);
                    }
                    else
                    {
                        proxy.ReadPreferencesFromDB(preferenceName, value, false);
                    }
                }

                return value?.ToString();
            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("CEFBrowserNativeBridge:ReadPreferenceValue Exception occurred, preference={0}, trace={1}", preferenceName, ex.ToString()));
                return null;
            }
        }

        /// <summary>
        /// Only the exact, case-sensitive names "IsAdminUser" and "DBGetUTCTime" are served, the
        /// first as the ToString text of the proxy's answer. Any other name is logged at Info level
        /// and returns null, the same value a failure returns.
        /// </summary>
        public static String GetGenericData(String flagName)
        {
            try
            {
                ProxyToQb proxy = new ProxyToQb();
                switch (flagName)
                {
                    case "IsAdminUser":
                        return proxy.IsAdminUser().ToString();
                    case "DBGetUTCTime":
                        return proxy.DBGetUTCTime();
                    default:
                        TraceMessage.Info(String.Format("CEFBrowserNativeBridge:GetData Exception occurred, methodName={0}", flagName));
                        return null;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("CEFBrowserNativeBridge:GetData Exception occurred, methodName={0}, trace={1}", flagName, ex.ToString()));
                return null;
            }
        }
    }
}

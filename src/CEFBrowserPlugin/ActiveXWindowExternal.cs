using System;
using System.Linq;
using ManagedCommon.Utils.Tracing;
using QBBizObjects.Utils;
using ManagedCommon.Utils;
using QuickBooks.AppShell.Plugins.Payments;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "ActiveXWindowExternal")]
    public class ActiveXWindowExternal
    {
        PaymentsOnboarding obj = new PaymentsOnboarding();
        /// <summary>
        /// Get any particular value from browser using key specified
        /// </summary>
        /// <param name="key"> key name</param>
        /// <returns>value for provided key name </returns>
        public string GetValueByKey(string key)
        {
            string returnValue = string.Empty;
            try
            {
                returnValue = obj.getValueByKey(key);
            }
            catch (Exception e)
            {
                TraceMessage.Error("ActiveXWindowExternal::getValueByKey some problem occured :" + e.Message);
            }
            return returnValue;
        }
    }
}

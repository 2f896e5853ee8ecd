using System;
using System.Windows;
using System.Text;
using System.Web;
using Newtonsoft.Json;

using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using QBBizObjects.Utils;

namespace QuickBooks.AppShell.Plugins.Payments
{
    [AppShellJSObject("PaymentsLoginPlugin", "TDTBizObject")]
    public class TDTBizObject : QuickBooks.AppShell.Plugins.CEFBrowserPlugin.TDTBizObject
    {
        public TDTBizObject() { }
    }

    [AppShellJSObject("PaymentsLoginPlugin", "ActiveXAppParametersBizObject")]
    public class QBPrefsBizObject : QBBizObjects.BizInterOps.Payments.QBPreference
    {
        public QBPrefsBizObject() { }
    }

    [AppShellJSObject("PaymentsLoginPlugin", "ActiveXWindowExternal")]
    public class ActiveXWindowExternal : QBBizObjects.BizInterOps.Payments.ActiveXWindowExternal
    {
        public ActiveXWindowExternal() { }
    }          

    // This is the plugin we call to show the instant funding widget.  And it 
    // calls into the Payments Login plugin to start.
    [AppShellPlugin(
           "InstantFundingPlugin",
           "none",
           "",
           "None",
           Hydrator = "PAYMENTS_OII_FULL",
           WindowTitle = "Instant deposit",
           Width="260",
           Height="340",
           MinHeight="340",
           MinWidth="260",
           BringMDIWindowToTop="False",
           IsWindowResizable="False",
           CalloutControlId=""
    )]
    class InstantFundingPlugin
    {
        private string contextStr = "";
        private dynamic jsonContext;
        private ProxyToQb proxyToQb = new ProxyToQb();

        /// <summary>
        /// Gets or sets the Context property
        /// </summary>
        public string Context
        {
            get { return contextStr; }
            set
            {
                contextStr = value;
                // Here's where we do any processing when our window gets called with data.
                // Convert JSON string to JSON object so we can handle stuff nicely when it's time.
                try
                {
                    jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (System.Exception)
                {
                    // can't parse - who cares, move on
                }
            }
        }

        // Private method to get values from the JSON context object; return default if not found.
        private string safeValue(string key, string defaultValue)
        {
            try
            {
                string returnValue = Convert.ToString(jsonContext[key]);
                if (!string.IsNullOrEmpty(returnValue))
                {
                    return returnValue;
                }
            }
            catch (System.Exception)
            {
                //ignore if there is no value specified for the key.
            }
            return defaultValue;
        }

        // Get the URL for Payments Login that we'll call to authenticate user
        private string GetPaymentLoginURL()
        {
            string plURL = "https://paymentslogin.example/j/qbn/auth/employee";
            try
            {
                string url = GetURLFromWebConfig("PAY_AUTH_URL", "dtAppShell", "payAuthUrl", plURL);
                if (!string.IsNullOrEmpty(url))
                {
                    plURL = url + "?url=";
                }
            }
            catch (Exception exc)
            {
                TraceMessage.Warning($"Exception in GetPaymentLoginURL. Unable to get PL redirect URL for instant funding: {exc}");
            }

            return plURL;
        }

        // Private method to get values from the config
        private string GetURLFromWebConfig(string cloudKey, string dceSectionName, string dceKey, string defaultValue)
        {
            string urlFromConfig = null;
            try
            {
                urlFromConfig = proxyToQb.GetURLFromConfig(cloudKey, dceSectionName, dceKey);
            }
            catch (Exception exw)
            {
                TraceMessage.Warning("INSTANTFUNDING: Exception:" + exw.Message + ": in Reading Cloudkey: " +
                    cloudKey + " DCE Config Group Key: " + dceSectionName + " DCE Key: " + dceKey + " Value from CloudService and DCE");

            }

            if (string.IsNullOrEmpty(urlFromConfig))
            {
                urlFromConfig = defaultValue;
            }

            return urlFromConfig;
        }

        // Private method to build the access point url
        private string GetAccessPointURL()
        {

            string accessPointUrl = GetURLFromWebConfig("INSTANT_FUNDING_URL", "INSTANTFUNDING", "cdnLink", "https://download.example/instantFunding/prd/Page/access_point.html");
            
            string commandLine = accessPointUrl;

            try
            {
                if (!string.IsNullOrEmpty(accessPointUrl))
                {
                    string encryAuthId;
                    string userPersonaString = "NA";
                    // fetching authId
                    ProxyToQB proxytoqb = new ProxyToQB();
                    encryAuthId = proxytoqb.GetAuthId();
                    if (!string.IsNullOrEmpty(encryAuthId))
                    {
                        userPersonaString = proxytoqb.IsUserMasterAdmin(ref encryAuthId) ? "MMa" : "NA";
                    }

                    string source = safeValue("source", "receivePayments");
                    string guid = safeValue("guid", "");
                    // build the new query parameters to add to the URL
                    string commandLineInput = "?" + Base64Encode("realmId=" + encryAuthId + "&userPersona=" + userPersonaString + "&source=" + source + "&guid=" + guid);
                    // add the query parameters to the URL
                    commandLine = accessPointUrl + commandLineInput;
                }
            }
            catch (Exception exc)
            {
                TraceMessage.Warning($"Exception in GetAccessPointURL while reading parameters: {exc}");
            }

            return commandLine;
        }

        private string Base64Encode(string plainText)
        {
            return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        }

        #region AppShell Window Settings
        //Use this property to pass in the URL to open
        public string Url
        {
            get
            {
                string paymentLoginUrl = null;
                try
                {
                    paymentLoginUrl = safeValue("url", null);

                    if (paymentLoginUrl == null)
                    {
                        paymentLoginUrl = HttpUtility.UrlEncode(GetAccessPointURL());
                    }
                    else
                    {
                        paymentLoginUrl = HttpUtility.UrlEncode(paymentLoginUrl);
                    }

                    return GetPaymentLoginURL() + paymentLoginUrl;
                }
                catch (System.Exception)
                {
                    //Use the default value in the PluginMapping
                }
                return paymentLoginUrl;
            }
        }

        //Width of the plugin window
        public string Width
        {
            get
            {
                string width = null;
                try
                {
                    width = safeValue("width", null);
                    if (width == null)
                    {
                        width = QuickBooks.AppShell.Plugins.Common.ConfigHelper.GetNestedValueFromDCE("INSTANTFUNDING", "InstantFundingPlugin", "width");
                    }
                    return width;
                }
                catch (System.Exception)
                {
                    //Use the default value in the PluginMapping
                }
                return "260";
            }
        }

        //Height of the plugin window
        public string Height
        {
            get
            {
                string height = null;
                try
                {
                    height = safeValue("height", null);
                    if (height == null)
                    {
                        height = QuickBooks.AppShell.Plugins.Common.ConfigHelper.GetNestedValueFromDCE("INSTANTFUNDING", "InstantFundingPlugin", "height");
                    }
                    return height;
                }
                catch (System.Exception)
                {
                    //Use the default value in the PluginMapping
                }
                return "340";
            }
        }

        public string CalloutControlId
        {
            get
            {
                try
                {
                    string val = safeValue("CalloutControlId", null);
                    if (val != null)
                        return val;
                }
                catch (System.Exception)
                {
                    //Use the default value in the PluginMapping
                }
                return "14407";
            }
        }

        public string WindowType
        {
            get
            {
                try
                {
                    string val = safeValue("WindowType", null);
                    //Render it as callout, if jsonContext doesnt have WindowType.
                    if (val != null)
                        return val;

                }
                catch (System.Exception)
                {
                    //Use the default value in the PluginMapping
                }
                return "Callout";
            }
        }
        #endregion
    }
}

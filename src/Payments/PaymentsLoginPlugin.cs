using System;
using System.Windows;
using Newtonsoft.Json;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.Payments
{   
    // Plugin that contacts Payments Login to get bootstrapped (OAUTH tokens)
    // This is a modal widget.  And it calls into InstantFundingPlugin when it's time.
    [AppShellPlugin(
	        "PaymentsLoginPlugin",
            "https://paymentslogin.example/j/qbactivate/loginActivateEntry?serviceid=1002&oauthEnabled=TRUE",
            "MODAL",
            "PAYMENTS_OII",
            WindowTitle = "QuickBooks Payments",
            Height = "700",
            Width = "770",
            MinHeight = "700",
            MinWidth = "770",
            IsWindowResizable = "false",
            BootstrapJS = @"class ActiveXObject {
		                                        constructor(name) {
		                                        this.name = name;// no use for this arguement
		                                        }

		                                        Create(nativeObj) {
                                        			switch (nativeObj) {
                                        				case 'QBPrefs.Preferences':
                                        					return ActiveXPrefsBizObject;
                                        				case 'NAAuthTool.AuthInfo':
                                        					return ActiveXNAuthBizObject;
                                        				case 'NAAuthTool.AccessCredentials':
                                        					return ActiveXNAuthBizObject;
                                        				case 'TerminalDownloadToolCtrl.TerminalDownloadToolCtrl':
                                        					return ActiveXTDTBizObject;
                                        				case 'TerminalDownloadTool.TerminalDownloadTool':
                                        					return ActiveXTDTBizObject;
                                        				case 'QBPrefs.ServiceSignupStatus':
                                        					return ActiveXServiceSignupStatus;
                                        				default:
                                        					return null;
                                        				}
		                                        }
                                                
	                                    }
                                        // In html file we call like window.external. hence renaming it
                                        var external = ActiveXWindowExternal;",
            ShowAddressBar = "true",
            ShowNavigationBar = "true"
    )]
    class PaymentsLoginPlugin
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
                    // If parsing fails, jsonContext keeps whatever it held before, while
                    // contextStr already holds the new text.
                    jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (System.Exception)
                {
                    // can't parse - who cares, move on
                }
            }
        }

        // Private method to get values from the JSON context object; return default if not found.
        private dynamic SafeValue(string key, object defaultValue)
        {
            try
            {
                // Indexing throws when jsonContext is null (no context yet or first parse failed)
                // or is not a JSON object; the catch below turns that into the default. The ??
                // covers a key that is simply absent.
                return jsonContext[key] ?? defaultValue;
            }
            catch (System.Exception e)
            {
                TraceMessage.Warning($"Exception in SafeValueInt: {e}");
            }
            return defaultValue;
        }

        #region AppShell Window Settings
        // Always be modal.
        public string WindowType
        {
            // Returns "MODAL" when allowMove is missing or 0, otherwise "Modal"; the two differ
            // only in letter case.
            get { return (SafeValue("allowMove", 0) == 0) ? "MODAL" : "Modal"; }
        }

        //Title bar of the child window
        public string WindowTitle
        {
            // The defaults here and below match the values in the plugin attribute, so a context
            // without these keys gives the same window.
            get { return SafeValue("title", "QuickBooks Payments"); }
        }

        // Set up the "auth" value.
        public string Auth
        {
            get { return SafeValue("auth", "PAYMENTS_OII"); }
        }
        //Width of the plugin window
        public string Width
        {
            get { return SafeValue("width","770"); }
        }

        //Height of the plugin window
        public string Height
        {
            get { return SafeValue("height", "700"); }
        }

        //Use this property to pass in the URL to open
        public string Url
        {

            get
            {
                 string  paymentLoginUrl = null;
                try
                {
                   
                    // On a null or empty config value, or any exception, the attribute's
                    // hard-coded login URL is used instead.
                    paymentLoginUrl = proxyToQb.GetURLFromConfig("PAYMENTS_LOGIN_URL", "PIC", "PaymentsLoginURL");
                    if (!string.IsNullOrEmpty(paymentLoginUrl))
                    {
                       
                        paymentLoginUrl = paymentLoginUrl + "?serviceid=1002&oauthEnabled=TRUE";
                        
                        return paymentLoginUrl;
                    }

                    return  "https://paymentslogin.example/j/qbactivate/loginActivateEntry?serviceid=1002&oauthEnabled=TRUE";
                }
                catch(Exception)
                {
                   //unable to read url from dce 

                    return "https://paymentslogin.example/j/qbactivate/loginActivateEntry?serviceid=1002&oauthEnabled=TRUE";
                }
            }
        }

        #endregion 

    }
}

/*
 * Declares the browser plugin's default window and page settings in its AppShellPlugin attribute
 * and lets a JSON context string override them. Setting Context parses the JSON once. Each
 * property then looks up its key in the parsed object through SafeValue and falls back to a
 * hard-coded default. For most keys that default repeats the attribute's value, so both places
 * need the same edit when a default changes. A second class is exposed to page script as
 * NAuthBizObject. It reads registration, license, install, company, auth-id and admin values from
 * a business-logic object and returns empty or false when a read fails.
 */
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using Newtonsoft.Json;
using QuickBooks.Browser;
using System;
using System.Dynamic;
#pragma warning disable CS0618 // Type or member is obsolete

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    //window type can be MDI/MODAL

    //WorkFlow type can be of type localhtml, EncryptedSecure, externalhtmlwithgroove

    //authentication required can be of none/sso
    [AppShellPlugin ("CEFBrowserPlugin",                                                                //plugin name, it is used in reflection to instantiate the object
    		"https://shell.example/",                                                                //url for which browser will be displayed (e.g. validSsoUrl)
    		"MDI",                                                                          //window type (i.e. MDI, MODAL)
    		"none",                                                                         //authenticationType (i.e. none, sso)
            WindowTitle = "QB Browser",                                                     //window title (i.e. if it is not set, then window name will be displayed)
            Width = "1200",                                                                 //Default width of window (i.e. if it is not set, then 1024 will be used)
            Height = "900",                                                                 //Default height of window( i.e. if it is not set, then 768 will be used)
            MinHeight = "300",
            MinWidth = "300",
            BringMDIWindowToTop = "False",                                                  //Brings the window to top even if the QB is minimized
            IsWindowResizable = "True",                                                     //Supports window to get resize
            CalloutControlId = "14352",                                                     //It is calluout to when help button is clicked
            HapId = "HAP_NO_HAP_ID",
            EnableFileDownload = "True",
            TitleChangeSupported = "1",
            ShowStatusBar = "1",
            SSLCertSupported = "1",                                                     //SSL supported
            ShowAddressBar = "1",                                                          //Support Navigation bar
            ShowNavigationBar = "1",
            ShowProgressBar = "1",                                                        //Show progress bar
            DownloadAnimationSupported = "1",
            EnableBrowserExperience = "True",
            UniqueUrlSupported = "0",
            HideModalTitleBar = "false",
            BootstrapJS =
		        @"class ActiveXObject {
		                                        constructor(name) {
		                                        this.name = name;// no use for this arguement
		                                        }

		                                        Create(nativeObj) {
                                        			switch (nativeObj) {
                                        				case 'QBPrefs.Preferences':
                                        					return ActiveXPrefsBizObject;
                                                        case 'QBPrefs.PreferencesV2':
                                        					return ActiveXPrefsBizObjectV2;
                                        				case 'QBPrefs.AppParameters':
                                        					return ActiveXAppParametersBizObject;
                                        				case 'NAAuthTool.AuthInfo':
                                        					return ActiveXNAuthBizObject;
                                        				case 'QBXMLRP2.RequestProcessor':
                                        					return ActiveXQBSDKBizObject;
                                        				case 'TerminalDownloadToolCtrl.TerminalDownloadToolCtrl':
                                        					return ActiveXTDTBizObject;
                                        				case 'TerminalDownloadTool.TerminalDownloadTool':
                                        					return ActiveXTDTBizObject;
                                        				case 'MerchantCard2.CCTransaction':
                                        					return ActiveXCCTransaction;
                                        				default:
                                        					return null;
                                        				}

		                                        }
                                                
	                                    }
                                        // In html file we call like window.external. hence renaming it
                                        var external = ActiveXWindowExternal;",
            PostData = null,
            ShowCustomBrowser = "false",
            CustomBrowserName = null,
            WorkflowRequirelocalFileAccess = "false",
            Center = "",
            XOffset = "",
            YOffset = "",
            BrowserSize = "")]

    class CEFBrowserPlugin
    {
        // Raw text as last assigned. The getter returns it unchanged even if it failed to parse.
        private string _contextStr = string.Empty;
        // Parsed form of the context. It stays null until a parse succeeds, and a failed parse
        // keeps the previous value, so the properties can reflect an older context than Context
        // returns.
        private object _jsonContext;

        public string Context
        {
            get { return _contextStr; }
            set
            {
                _contextStr = value;
                try
                {
                    // The non-generic call yields a JObject for a JSON object. For any other JSON
                    // shape, the later key lookups throw and the properties fall back to their
                    // defaults.
                    _jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("Error in DeserializeObject in CEFBrowserPlugin "+ex.Message);
                }
            }
        }

        // For example, a context of {"Width":"800"} makes Width return "800", while every key it
        // lacks, such as Height, returns its default, here "900".
        public String Url { get { return SafeValue("Url", "https://shell.example/"); } }
        public String WindowType { get { return SafeValue("WindowType", "MDI"); } }
        public String Auth { get { return SafeValue("Auth", "none"); } }
        public String WindowTitle { get { return SafeValue("WindowTitle", "QB Browser"); } }
        public String Width { get { return SafeValue("Width", "1200"); } }
        public String Height { get { return SafeValue("Height", "900"); } }
        public String EnableFileDownload { get { return SafeValue("EnableFileDownload", "True"); } }
        public String TitleChangeSupported { get { return SafeValue("TitleChangeSupported", "1"); } }
        public String SSLCertSupported { get { return SafeValue("SSLCertSupported", "1"); } }
        public String ShowStatusBar { get { return SafeValue("ShowStatusBar", "1"); } }
        public String ShowAddressBar { get { return SafeValue("ShowAddressBar", "1"); } }
        public String ShowNavigationBar { get { return SafeValue("ShowNavigationBar", "1"); } }
        public String IsWindowResizable { get { return SafeValue("IsWindowResizable", "True"); } }
        public String CalloutControlId { get { return SafeValue("CalloutControlId", "14352"); } }
        public String ShowProgressBar { get { return SafeValue("ShowProgressBar", "1"); } }
        public String DownloadAnimationSupported { get { return SafeValue("DownloadAnimationSupported", "1"); } }
        public String UniqueUrlSupported { get { return SafeValue("UniqueUrlSupported", "0"); } }
        public String HideModalTitleBar { get { return SafeValue("HideModalTitleBar", "false"); } }
        // The default script defines an ActiveXObject class whose Create method maps a fixed set
        // of component names to script globals named ActiveX...BizObject and returns null for any
        // other name. Both TerminalDownloadTool names map to the same global. The script then
        // binds external to ActiveXWindowExternal for pages that call window.external.
        public String BootstrapJS
        {
            get
            {
                return SafeValue ("BootstrapJS",
                @"class ActiveXObject {
		                                        constructor(name) {
		                                        this.name = name;// no use for this arguement
		                                        }

		                                        Create(nativeObj) {
                                        			switch (nativeObj) {
                                        				case 'QBPrefs.Preferences':
                                        					return ActiveXPrefsBizObject;
                                                        case 'QBPrefs.PreferencesV2':
                                        					return ActiveXPrefsBizObjectV2;
                                        				case 'QBPrefs.AppParameters':
                                        					return ActiveXAppParametersBizObject;
                                        				case 'NAAuthTool.AuthInfo':
                                        					return ActiveXNAuthBizObject;
                                        				case 'QBXMLRP2.RequestProcessor':
                                        					return ActiveXQBSDKBizObject;
                                        				case 'TerminalDownloadToolCtrl.TerminalDownloadToolCtrl':
                                        					return ActiveXTDTBizObject;
                                        				case 'TerminalDownloadTool.TerminalDownloadTool':
                                        					return ActiveXTDTBizObject;
                                        				case 'MerchantCard2.CCTransaction':
                                        					return ActiveXCCTransaction;
                                        				default:
                                        					return null;
                                        				}

		                                        }
                                                
	                                    }
                                        // In html file we call like window.external. hence renaming it
                                        var external = ActiveXWindowExternal;");
            }
        }

        // The default here is null, not an empty string, so callers get null when the context
        // omits the key; CustomBrowserName below behaves the same.
        public String PostData { get { return SafeValue("PostData", null); } }
        public String ShowCustomBrowser { get { return SafeValue("ShowCustomBrowser", "false"); } }
        public String CustomBrowserName { get { return SafeValue("CustomBrowserName", null); } }
        // This key has no attribute value, and its fallback is the string "n".
        public String PassSessionContext { get { return SafeValue("PassSessionContext", "n"); } }
        //This flag is used for the installed apps as we want them to access local internal resource with local user credentials
        public String WorkflowRequirelocalFileAccess { get { return SafeValue("WorkflowRequirelocalFileAccess", "false"); } }


        // Browser placemnet 
        public String Center { get { return SafeValue("center", ""); } }
        // These placement keys, like "center" above, are looked up in lower camel case, and
        // JObject indexing is case-sensitive. A context that uses "XOffset" is therefore ignored
        // and "" is returned.
        public String XOffset { get { return SafeValue("xOffset", ""); } }
        public String YOffset { get { return SafeValue("yOffset", ""); } }
        public String BrowserSize { get { return SafeValue("browserSize", ""); } }

        // A missing key gives defaultValue, and so does any exception from the dynamic lookup.
        // That includes every call made before Context has parsed successfully, and each such call
        // logs an error.
        private string SafeValue(string key, string defaultValue)
        {
            try
            {
                // Indexing the dynamic JObject returns null for a missing key, which ?? replaces
                // with the fallback before the result is converted to string.
                string val = ((dynamic)_jsonContext)[key] ?? defaultValue;

                // The comparison is by string contents, so a context that explicitly supplies the
                // default URL is also logged as the default being picked.
                if (key == "Url" && val == defaultValue)
                {
                    TraceMessage.Info("CEFBrowserPlugin:SafeValue Default Url is picked");
                }
                return val;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("CEFBrowserPlugin:SafeValue Error in retrieving jsonContext value in CEFBrowserplugin " + ex.Message);
            }
            return defaultValue;
        }
    }

    /// <summary>
    /// Registered as the script object NAuthBizObject under the "CEFBrowserPlugin" name. Each
    /// method reads one property of the business-logic object and logs and swallows any failure.
    /// </summary>
    [AppShellJSObject ("CEFBrowserPlugin", "NAuthBizObject")]
    public class NAuthBizObject
    {
        /// <summary>
        /// Created along with this object and shared by all its methods. If its constructor throws,
        /// the NAuthBizObject itself cannot be created.
        /// </summary>
        private QBBizObjects.BizInterOps.NAuthBizLogic bizObj = new QBBizObjects.BizInterOps.NAuthBizLogic();
        /// <summary>
        /// Returns String.Empty when the read throws. The other string getters below follow the
        /// same pattern, so script cannot tell a failure from a real empty value.
        /// </summary>
        public String registrationNumber ()
        {
            String val = String.Empty;
            try
            {
                val = bizObj.RegistrationNumber;
            }
            catch (Exception ex)
            {
                TraceMessage.Error ("NAuthBizObject::registrationNumber some problem occured :" + ex.Message);
            }

            return val;
        }

        public String licenseNumber ()
        {
            String val = String.Empty;
            try
            {
                val = bizObj.LicenseNumber;
            }
            catch (Exception ex)
            {
                TraceMessage.Error ("NAuthBizObject::licenseNumber some problem occured :" + ex.Message);
            }

            return val;
        }

        public String installID ()
        {
            String val = String.Empty;
            try
            {
                val = bizObj.InstallId;
            }
            catch (Exception ex)
            {
                TraceMessage.Error ("NAuthBizObject::installID some problem occured :" + ex.Message);
            }

            return val;
        }

        public String companyName ()
        {
            String val = String.Empty;
            try
            {
                val = bizObj.CompanyName;
            }
            catch (Exception ex)
            {
                TraceMessage.Error ("NAuthBizObject::companyName some problem occured :" + ex.Message);
            }

            return val;
        }

        public String authID ()
        {
            String val = String.Empty;
            try
            {
                val = bizObj.AuthID;
            }
            catch (Exception ex)
            {
                TraceMessage.Error ("NAuthBizObject::authID some problem occured :" + ex.Message);
            }

            return val; ;
        }

        /// <summary>
        /// Returns false on failure, which script sees the same way as a non-admin user.
        /// </summary>
        public Boolean isAdmin ()
        {
            Boolean isadmin = false;
            try
            {
                isadmin = bizObj.IsAdmin;
            }
            catch (Exception ex)
            {
                TraceMessage.Error ("NAuthBizObject::isAdminUser some problem occured :" + ex.Message);
            }

            return isadmin;
        }
    }
}

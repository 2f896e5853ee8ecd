/*
 * Hosts a web store page inside the desktop application and gives that page a script object it can
 * call for the current realm, the user's admin standing, installed versions and app registration
 * state. QBAppStorePlugin supplies the start URL. It prefers the DCE value WC3/URL and falls back
 * to a built-in constant. FEATURESBRIDGE declares the native entry points. QBAppstoreHelper wraps
 * the realm lookup and the role checks, and QBAppstoreBusinessLogic, registered as script object
 * QBDTAppstore, forwards to both. Most wrappers catch exceptions, trace them and return false,
 * null or an empty string, and each role check answers false for an empty realm before any native
 * role call.
 */
using BrowserCore.Interfaces;
using QuickBooks.AppShell;
using QuickBooks.AppShell.Plugins.Common;
using System;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Windows.Media.Animation;

using ManagedCommon.Utils.Tracing;
using System.Windows;

using System.Runtime.InteropServices;
using ManagedCommon.Utils;


namespace QuickBooks.AppShell.Plugins.QBAppStorePlugin
{
    /// <summary>
    /// Attribute arguments must be compile-time constants, so the start URL goes in through the
    /// appStoreURL constant; the Url property below, which can return a DCE override, is a separate
    /// value from this one.
    /// </summary>
    [AppShellPlugin("QBAppStorePlugin",
        QBAppStorePlugin.appStoreURL,
        "MDI",
        "QBDT_OII", 
        WindowTitle = "QuickBooks Products and Services", 
        Width = "1200", 
        Height = "770", 
        MinWidth = "1200", 
        MinHeight = "770",
        BringMDIWindowToTop = "True", 
        IsWindowResizable = "False",
        CalloutControlId = "14352",
        AuthRealmRequired = "True",
        HapId = "")]           

    class QBAppStorePlugin
    {
        /// <summary>
        /// Built-in start URL; it is const so the attribute above can use it, and GetAppstoreURL
        /// returns it whenever the DCE lookup gives null or an empty string, or throws.
        /// </summary>
        public const string appStoreURL = "https://appstore.example/app/qbdtappstore/appstore";

        /// 
        /// Url - get the plugin starting URL
        /// 
        public string Url 
		{ 
			get 
			{
				// Nothing is cached, so every read of Url repeats the DCE lookup and picks up a
				// changed value at once.
				return GetAppstoreURL();
            }
        }

        /// 
        /// GetAppstoreURL - Get the base url from DCE object,
        /// if somehow, cant read from DCE then fallback to default value 
        /// 
        public string GetAppstoreURL()
        {
            // Start from the constant so that every failure path still returns a usable URL.
            string strURL = QBAppStorePlugin.appStoreURL;
            try
            {
                string appStoreURL = ConfigHelper.GetValueFromDCE("WC3", "URL");
                // Only null and empty are rejected, so a whitespace-only DCE value would be
                // returned as the URL.
                if (!string.IsNullOrEmpty(appStoreURL))
                {
                    strURL = appStoreURL;
                }
            }
            catch (Exception ex)
            {
                // Only the message is traced; the default is still returned, so callers cannot
                // tell a fallback from a configured value.
                TraceMessage.Error("WC3::GetAppstoreURL some problem occured will return base url!! Exception:" + ex.Message);                
            }
            return strURL;
        }
    }

    /// <summary>
    /// P/Invoke declarations into FeaturesBridge.DLL with default ANSI string marshalling; bool
    /// returns are read as a 4-byte Win32 BOOL, and a missing DLL or entry point raises
    /// DllNotFoundException or EntryPointNotFoundException at the first call, which most wrappers
    /// below catch.
    /// </summary>
    internal class FEATURESBRIDGE
    {
        /// 
        /// IsAdminUser - returns bool
        /// truely corresponds if the current login uuser is Admin or not
        /// 
        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "IsAdminUser")]
        public static extern bool IsAdminUser();

        /// 
        /// IsUserMasterAdminOfRealm - returns bool
        /// truely corresponds if the current login user is MMA or not
        /// 
        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "IsUserMasterAdminOfRealm")]
        public static extern bool IsUserMasterAdminOfRealm([MarshalAs(UnmanagedType.BStr)]ref string realmId);


        /// 
        /// IsUserPartOfRealm - returns bool
        /// truely corresponds if the current login user is part of realm
        /// 
        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "IsUserPartOfRealm")]
        public static extern bool IsUserPartOfRealm([MarshalAs(UnmanagedType.BStr)]ref string realmId);

        /// 
        /// GetWC3AppsRegistrationStatus - returns array of appnames as string, and return their corresponding register state as bool
        /// 
        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetWC3AppsRegisteredStatusAsJson")]
        public static extern string GetWC3AppsRegisteredStatusAsJson(string appIds);


        /// 
        /// GetQBVersionAsJSON - returns QBVersion JSON from native
        /// 
        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetQBVersionAsJSON")]
        public static extern string GetQBVersionAsJSON();

        /// 
        /// GetMMAUserIdOfRealm - returns MMA User ID of current Realm
        /// 
        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetMMAUserIdOfRealm")]
        public static extern string GetMMAUserIdOfRealm();


        /// 
        /// GetSybaseAdminName - returns Sybase admin name from native
        /// 
        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetSybaseAdminName")]
        public static extern string GetSybaseAdminName();


        /// <summary>
        /// For string returns the runtime copies the native text and frees the returned buffer with
        /// CoTaskMemFree, so the native side must allocate it that way.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetCompanyFileNameAndPath")]
        public static extern string GetCompanyFileNameAndPath();

        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "IsOAuth2HeaderValid")]
        public static extern bool IsOAuth2HeaderValid();

        /// <summary>
        /// This and the next three transfer calls take the same two inputs, an app id and a source
        /// machine id, and report success as a Boolean.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "IsValidTransfer")]
        public static extern Boolean IsValidTransfer(string appId, string source_machine_id);

        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "AquireTransferAppLock")]
        public static extern Boolean AquireTransferAppLock(string appId, string source_machine_id);

        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "ReleaseTransferAppLock")]
        public static extern Boolean ReleaseTransferAppLock(string appId, string source_machine_id);

        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "UpdateToCurrentHost")]
        public static extern Boolean UpdateToCurrentHost(string appId, string source_machine_id);

        /// <summary>
        /// Takes no arguments and returns the identifier as a string, null if the native side
        /// returns a null pointer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetWC3MachineIdentifierFromConfigDataFile")]
        public static extern string GetWC3MachineIdentifierFromConfigDataFile();

        [System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetAppName")]
        public static extern string GetAppName(string appId, string source_machine_id);

    }

    /// 
    /// QBAppstoreHelper - bunch of bridge methods to comunicate with QB DLL
    /// 
    public static class QBAppstoreHelper
    {
        /// <summary>
        /// True only when the realm is non-empty and both native checks pass: IsAdminUser and
        /// IsUserMasterAdminOfRealm. Any exception, including a failed native load, yields false.
        /// </summary>
        public static bool isUserAdminAndMMA()
        {
            try
            {
                string realmId = getRealmID();
                if(string.IsNullOrEmpty(realmId))
                {
                    return false;
                }
                // Both calls run even when the first returns false; the realm goes by ref as a
                // BSTR, and realmId is not read again afterward.
                bool isAdmin = FEATURESBRIDGE.IsAdminUser();
                bool isMMA = FEATURESBRIDGE.IsUserMasterAdminOfRealm(ref realmId);
                if(isAdmin && isMMA)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("QBAppstoreBusinessLogic::isUserAdminAndMMA caught exception :" + exception.Message);
            }
            return false;
        }

        /// 
        /// subscribeApp - bridge to WebConnectorCommunicator
        /// To inform WC3 about subscription of App via QB Desktop. 
        /// 
        public static string subscribeApp(string appId, string appname, string wssUid)
        {
            // Stays null when either input is empty, when the service returns null, or when an
            // exception is caught, so callers must handle null as well as JSON text.
            string strRetVal = null;            
            try
            {
                // check administrator access
                if (isUserAdminAndMMA())
                {
                    // Empty appId or appname skips the request silently; no error response is
                    // built for that case.
                    if (!string.IsNullOrEmpty(appname) && !string.IsNullOrEmpty(appId))
                    {                        
                        // User and realm are read fresh here, after isUserAdminAndMMA has already
                        // looked up the realm once.
                        string userId = new ProxyToQb().GetIUSUserId();
                        string realmId = getRealmID();
                        // An empty user or realm id throws, and the catch below turns that into a
                        // null return.
                        if (userId == "" || realmId == "")
                        {
                            throw new Exception("Realm or the UserId is empty");
                        }
                        // Call to WebConnectorCommunicator to invoke WC3 SubscribeApp request -
                        Intuit.QBDT.WebconnectorBridge.BusinessModel.LocalService.ServiceResponse resposne = Intuit.QBDT.WebconnectorBridge.Communication.WebConnectorCommunicator.getInstance().SubscribeApp(realmId, appId, appname, wssUid);
                        // Serialize response and send back to caller
                        if (null != resposne)
                        {
                            // The service response is serialized with Json.NET's default settings
                            // and handed back as text.
                            strRetVal = Newtonsoft.Json.JsonConvert.SerializeObject(resposne);
                        }
                    }
                }
                else
                {
                    // A user who fails the role check gets a serialized Unauthorized status with a
                    // message rather than null.
                    strRetVal = Newtonsoft.Json.JsonConvert.SerializeObject(new Intuit.QBDT.WebconnectorBridge.BusinessModel.LocalService.ServiceResponse() { StatusCode = Intuit.QBDT.WebconnectorBridge.BusinessModel.LocalService.ResponseStatusCodes.Unauthorized, Message = "Login with proper user and try again" });
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::subscribeApp caught exception :" + exception.Message);
            }
            return strRetVal;
        }

        /// 
        /// getRealmID - wrapper method to get RealmID from QBDT
        /// 
        /// 
        public static string getRealmID()
        {
            // Empty string is the failure value; every role check treats it as grounds to return
            // false.
            string realmid = string.Empty;
            try
            {
                // A new ProxyToQb is made on each call; no proxy is kept between calls.
                ProxyToQb proxy = new ManagedCommon.Utils.ProxyToQb();
                realmid = proxy.GetIUSRealmId();
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::getRealmID caught exception :" + exception.Message);
            }

            return realmid;
        }

        /// 
        /// IsCurrentUserAuthorized - Business Logic to check if user is authorized to use appstore
        /// 
        /// true or false

        public static bool IsCurrentUserAuthorized()
        {
            // Unlike the other role checks there is no try/catch here, so a native failure inside
            // IsUserPartOfRealm propagates to the caller.
            string realmId = getRealmID();
            if (string.IsNullOrEmpty(realmId))
            {
                return false;
            }
            // Passes the realm by ref as a BSTR, as IsUserMasterAdminOfRealm does.
            return FEATURESBRIDGE.IsUserPartOfRealm(ref realmId);
        }
    }

    /// 
    /// QBAppStoreBusinessLogic - Its two part for Plugin and C# classes
    /// 
    [AppShellJSObject("QBDTAppstore", PluginId = "QBAppStorePlugin")]    
    internal class QBAppstoreBusinessLogic
    {
        /// 
        /// getRealmID - returns the RealmID of the current company
        /// 
        /// 
        public string getRealmID() { return QBAppstoreHelper.getRealmID(); }

        /// 
        /// isUserAdminAndMMA - returns whether the current user is admin and mma or not
        /// 
        /// true or false
        public bool isUserAdminAndMMA() { return QBAppstoreHelper.isUserAdminAndMMA(); }

        /// 
        /// isUserAdminAndNonMMAOrGuest - wrapper method to get to check if current login userid is Admin and if its not admin then no need to check is guest user
        /// 
        /// 
        public bool isUserAdminAndNonMMAOrGuest()
        {
            // Same steps as isUserAdminAndMMA with the master admin test negated: true only for an
            // admin who is not master admin of the realm. No separate guest check is made, and an
            // empty realm or any exception gives false.
            try
            {
                string realmId = getRealmID();
                if (string.IsNullOrEmpty(realmId))
                {
                    return false;
                }
                bool isAdmin = FEATURESBRIDGE.IsAdminUser();
                bool isMMA = FEATURESBRIDGE.IsUserMasterAdminOfRealm(ref realmId);
                if (isAdmin && !isMMA)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::isUserAdminAndNonMMAOrGuest caught exception :" + exception.Message);
            }
            return false;
        }

        /// 
        /// getMMAUserID - wrapper method to get MMA user id from QBDT
        /// 
        /// 
        public string getMMAUserID()
        {
            string mmaUserId = string.Empty;
            try
            {
                // A null pointer from the native call comes back as null; only an exception leaves
                // the empty-string default.
                mmaUserId = FEATURESBRIDGE.GetMMAUserIdOfRealm();
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::getMMAUserID caught exception :" + exception.Message);
            }

            return mmaUserId;
        }

        public string getCompanyName()
        {
            string CompanyName = string.Empty;
            try
            {
                ProxyToQb proxy = new ManagedCommon.Utils.ProxyToQb();
                // Uses GetCompanyNameForEmail for the display name; an exception leaves an empty
                // string.
                CompanyName = proxy.GetCompanyNameForEmail();
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::getCompanyName caught exception :" + exception.Message);
            }

            return CompanyName;
        }

        /// 
        /// getSybaseAdminName - wrapper method to get Sybase Admin Name from QBDT
        /// 
        /// 
        public string getSybaseAdminName()
        {
            string sybaseAdminName = string.Empty;
            try
            {
                // Same pattern as getMMAUserID: the native value passes through unchanged, or an
                // empty string after an exception.
                sybaseAdminName = FEATURESBRIDGE.GetSybaseAdminName();
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::getSybaseAdminName caught exception :" + exception.Message);
            }

            return sybaseAdminName;
        }

        /// 
        /// getWC3AppsRegisteredStatus - returns true if WC appId is registered with Local WC3, else false
        /// 
        /// 
        public string getWC3AppsRegisteredStatus(string appIdList)
        {
            try
            {
                // Null, empty or whitespace-only input returns an empty string without calling
                // native code; otherwise the native JSON is returned unchanged.
                if (!string.IsNullOrWhiteSpace(appIdList))
                {
                    return FEATURESBRIDGE.GetWC3AppsRegisteredStatusAsJson(appIdList);
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::GetWC3AppsRegisteredStatusAsJson caught exception :" + exception.Message);
            }

            // An empty string, which is not JSON, marks both missing input and failure, so the
            // page must check before parsing.
            return "";
        }

        /// 
        /// getQBVersion - returns JSON with "version" value in string format
        /// 
        /// 
        public string getQBVersion()
        {
            try
            {
                // Native JSON is returned as is; after an exception the result is an empty string
                // instead.
                return FEATURESBRIDGE.GetQBVersionAsJSON();
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::GetQBVersion caught exception :" + exception.Message);
            }
            return "";
        }

        ///  IsReadInstalledQBVersionsEnabledDCE
        /// returns true/false to get/not get list of installed QBVersion to determine hideApp
        /// 
        public bool IsReadInstalledQBVersionsEnabledDCE()
        {
            // Defaults to true: a missing, empty or unparsable DCE value, or a lookup exception,
            // leaves reading on. Boolean.TryParse accepts true or false in any case with
            // surrounding whitespace, so only such text can turn it off.
            Boolean readInstalledQBVersion = true;
            try
            {
                string readInstalledQBVersionStr = ConfigHelper.GetValueFromDCE("WC3", "ReadInstalledQBVersions");
                if (!string.IsNullOrEmpty(readInstalledQBVersionStr))
                {
                    if (!Boolean.TryParse(readInstalledQBVersionStr, out readInstalledQBVersion))
                    {
                        // TryParse sets the out value to false when it fails, so the default has
                        // to be put back here.
                        readInstalledQBVersion = true;
                    }
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::IsReadInstalledQBVersionsEnabledDCE caught exception :" + exception.Message);
            }
            return readInstalledQBVersion;
        }

        /// getInstalledQBVersions
        /// returns list of installed QBVersion
        /// 
        public string getInstalledQBVersionsAsJSON(bool includeOnlyMajorVersions = false)
        {
            string qbInstalledVersionsJSON = string.Empty;
            try
            {
                // With the DCE switch off the result is an empty string, the same as on failure.
                if (IsReadInstalledQBVersionsEnabledDCE())
                {
                    CommonBusinessLogic commonBL = new CommonBusinessLogic();
                    // includeOnlyMajorVersions passes straight through to CommonBusinessLogic.
                    qbInstalledVersionsJSON = commonBL.getInstalledQBVersionsJSON(includeOnlyMajorVersions);
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::getInstalledQBVersionsAsJSON caught exception :" + exception.Message);
            }
            return qbInstalledVersionsJSON;
        }

        public bool isReadInstalledOAuthSDKVersionsEnabledDCE()
        {
            Boolean readInstalledOAuthSDKVersions = true;
            try
            {
                // Same default-true parsing as IsReadInstalledQBVersionsEnabledDCE, applied to the
                // ReadInstalledOAuthSDKVersions key.
                string readInstalledOAuthSDKVersionsStr = ConfigHelper.GetValueFromDCE("WC3", "ReadInstalledOAuthSDKVersions");
                if (!string.IsNullOrEmpty(readInstalledOAuthSDKVersionsStr))
                {
                    if (!Boolean.TryParse(readInstalledOAuthSDKVersionsStr, out readInstalledOAuthSDKVersions))
                    {
                        // Put back to true because a failed TryParse leaves false in the out
                        // value.
                        readInstalledOAuthSDKVersions = true;
                    }
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::isReadInstalledOAuthSDKVersionsEnabledDCE caught exception :" + exception.Message);
            }
            return readInstalledOAuthSDKVersions;
        }

        /// 
        /// isDifferentOAuthSDKsInstalled call after SubscribeApp or CheckAppStatus success, return is -1 if read setting is FALSE or fail
        /// 
        public bool isDifferentOAuthSDKsInstalled(ref int retCode)
        {
            Boolean isDifferentOAuthSDKsInstalled = false;
            // retCode stays -1 when the switch is off and changes only through the
            // getInstalledOAuthSDKVersions call below.
            retCode = -1;

            if (isReadInstalledOAuthSDKVersionsEnabledDCE())
            {
                string installedOAuthSDKVersions = string.Empty;
                int numOAuthSDKInstalled = 0;

                try
                {
                    CommonBusinessLogic commonBL = new CommonBusinessLogic();
                    numOAuthSDKInstalled = commonBL.getInstalledOAuthSDKVersions(ref installedOAuthSDKVersions, ref retCode);
                    // The comparison runs only when retCode is 0, more than one SDK is counted and
                    // the list text is non-empty; the Length test repeats the IsNullOrEmpty test.
                    if ((retCode == 0) && (numOAuthSDKInstalled > 1) && (!string.IsNullOrEmpty(installedOAuthSDKVersions)) && ( installedOAuthSDKVersions.Length > 0 ))
                    {
                        // Splits on commas, trims and drops duplicates. For example, "1.0.2, 2.1"
                        // gives majors 1 and 2, so the result is true, while "2.0, 2.3" stays
                        // false.
                        var splitInstalledSDKs = installedOAuthSDKVersions.Split(',')?.Select(ver => ver.Trim())?.Distinct();
                        if ((splitInstalledSDKs != null) && ( splitInstalledSDKs.Count() > 0 ))
                        {
                            // System.Version needs two to four numeric parts, so an entry such as
                            // "3", or the empty entry after a trailing comma, throws. The catch
                            // below then skips the tracking call and the method returns false.
                            System.Version firstSDKVersion = new System.Version(splitInstalledSDKs?.First());
                            foreach (var OAuthSDKVersion in splitInstalledSDKs)
                            {
                                System.Version curSDKVersion = new System.Version(OAuthSDKVersion);
                                // Every entry is compared against the first one, and only by
                                // Major, so 2.0 and 2.9 count as the same SDK line.
                                if (curSDKVersion.Major != firstSDKVersion.Major)
                                {
                                    isDifferentOAuthSDKsInstalled = true;
                                    break;
                                }
                            }
                        }
                    }
                    // Sends the outcome as the text True or False under the AppVR tag, even when
                    // the list was never compared because retCode or the count ruled it out.
                    Helper.TrackingToSplunkAndDataLake("DifferentOAuthSDKVersionsFound", isDifferentOAuthSDKsInstalled.ToString(),"AppVR");

                }
                catch (Exception exception)
                {
                    TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::isDifferentOAuthSDKsInstalled caught exception :" + exception.Message);
                }
            }

            // The bool alone cannot tell a real false from a disabled or failed read; callers need
            // retCode for that, which stays -1 when the switch is off.
            return isDifferentOAuthSDKsInstalled;
        }

    }
}

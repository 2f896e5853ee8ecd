using System;
using QuickBooks.AppShell.Plugins.Common;
using QuickBooks.AppShell.Plugins.Common.OIIMFA;

namespace QuickBooks.AppShell.Plugins.OTPChallangePlugin
{
    /// <summary>
    /// plugin with auth_required=true, isCollectionOnly= false
    /// </summary>
    public class OIIMFAAndRedirectPluginAttrib : IOTPPluginAttribs
    {

        /// <summary>
        /// This config key is the same string as the plugin id in the AppShellPlugin attribute.
        /// </summary>
        private const string OIIMFAPluginKey = "OIIMFAAndRedirectPlugin";

        private const string WindowType = "MDI";

        /// <summary>
        /// Sizes are kept as strings for the adapter. The pre-MFA window is 950 by 800, the MFA
        /// window is 500 by 700, and the minimum size is 350 by 400.
        /// </summary>
        private const string PreMFAWIDTH = "950";
        private const string PreMFAHEIGHT = "800";

        private const string MFAWIDTH = "500";
        private const string MFAHEIGHT = "700";

        private const string MINWIDTH = "350";
        private const string MINHEIGHT = "400";

        private const string PluginWindowTitle = "Phone Verification";

        /// <summary>
        /// These are the strings "true" and "false" rather than bools, to match the string
        /// attribute values on the plugin.
        /// </summary>
        private const string RFASHOWRFA = "true";
        private const string RFASHOWEDUCATIONPOPUP = "false";

        /// <summary>
        /// Override this to provide your own config key. See ErrorRedirectPlugin, IntuitServicesRedirectPlugin, MissingPreferencePlugin for examples of where this needs to be overridden.
        /// </summary>
        /// <returns>null or "" indicates that the plugin name should be used to search in the config file, else use the key returned</returns>
        public string getConfigKey()
        {
            return OIIMFAPluginKey;
        }

        /// <summary>
        /// Override this to provide your own height values
        /// </summary>
        /// <returns></returns>
        public string getDefaultMFAHeight()
        {
            return MFAHEIGHT;
        }

        /// <summary>
        /// Override this to provide your own width values
        /// </summary>
        /// <returns></returns>
        public string getDefaultMFAWidth()
        {
            return MFAWIDTH;
        }

        /// <summary>
        /// Override this to provide your own height values
        /// </summary>
        /// <returns></returns>
        public string getDefaultPreMFAHeight()
        {
            return PreMFAHEIGHT;
        }

        /// <summary>
        /// Override this to provide your own width values
        /// </summary>
        /// <returns></returns>
        public string getDefaultPreMFAWidth()
        {
            return PreMFAWIDTH;
        }

        /// <summary>
        /// override this to provide your own Title for the plugin. This Title is used for building response to QB which then sends message to main shell UI
        /// </summary>
        /// <returns></returns>
        public string getTitle()
        {
            return PluginWindowTitle;
        }

        /// <summary>
        /// Override this to provide your own Min. height for MDI Window
        /// </summary>
        /// <returns></returns>
        public string getMinHeight()
        {
            return MINHEIGHT;
        }

        /// <summary>
        /// Override this to provide your own Min. width for MDI Window
        /// </summary>
        /// <returns></returns>
        public string getMinWidth()
        {
            return MINWIDTH;
        }



        /// <summary>
        /// auth_required is true, webauthnonce is present..so do MFA out IPP first then redirect
        /// </summary>
        /// <returns></returns>
        public bool getAuthRequired()
        {
            // Always true for this plugin, so MFA runs before the redirect.
            return true;
        }

        /// <summary>
        /// Override this to provide your own WindowType, SDI or MDI
        /// </summary>
        /// <returns></returns>
        public string getWindowType()
        {
            return WindowType;
        }
        public string getRFAShowRFA()
        {
            return RFASHOWRFA;
        }

        /// <summary>
        /// This attrib always reports false. The business logic reads the value the adapter
        /// captured in Context instead.
        /// </summary>
        public bool isCollectionOnly()
        {
            return false;
        }



        public string getShowEducationPopup()
        {
            return RFASHOWEDUCATIONPOPUP;
        }
        
        public string getPointOfNeedVal()
        {
            // This plugin supplies no point-of-need value.
            return null;
        }
    }

    /// <summary>
    /// RFAShowRFA and RFAShowEducationPopUp repeat the values of the RFASHOWRFA and
    /// RFASHOWEDUCATIONPOPUP constants in the attrib class. Changing one side does not change the
    /// other.
    /// </summary>
    [AppShellPlugin("OIIMFAAndRedirectPlugin", "", "MDI", "QBDT_OII", BringMDIWindowToTop = "true", IsWindowResizable = "True", RFAPreRoaUrl = "https://downloads.example/OIIRealm/PreROAV2.html", PreRoaUrl = "https://downloads.example/OIIRealm/PreROAV2.html", RFAShowEducationPopUp = "false", RFAOfferingRoles = "", RFAShowRFA = "true")]
    public class OIIMFAAndRedirectPlugin
    {

        /// <summary>
        /// Each plugin instance wraps its own new attrib object.
        /// </summary>
        private OTPPluginsAttribAdapter<IOTPPluginAttribs> m_OTPPluginsAttribAdapter = new OTPPluginsAttribAdapter<IOTPPluginAttribs>(new OIIMFAAndRedirectPluginAttrib());

        public string Url
        {
            get { return m_OTPPluginsAttribAdapter.getURL(); }
        }


        public string WindowType
        {
            get { return m_OTPPluginsAttribAdapter.getWindowType(); }
        }

        public string Width
        {
            get { return m_OTPPluginsAttribAdapter.getWidth(); }
        }

        public string Height
        {
            get { return m_OTPPluginsAttribAdapter.getHeight(); }
        }

        public string WindowTitle
        {
            get { return m_OTPPluginsAttribAdapter.getTitle(); }
        }

        /// <summary>
        /// Minimum Height for MDI Window
        /// </summary>
        public string MinHeight
        {
            get { return m_OTPPluginsAttribAdapter.getMinHeight(); }
        }

        /// <summary>
        /// Minimum Width for MDI Window
        /// </summary>
        public string MinWidth
        {
            get { return m_OTPPluginsAttribAdapter.getMinWidth(); }
        }

        /// <summary>
        /// Static, so all instances share it. It holds whatever the most recent Context assignment
        /// on any instance produced, and it is null until a Context has been set.
        /// </summary>
        private static string _mfaURL;

        /// <summary>
        /// Static like _mfaURL and overwritten by each Context assignment. It stays false until a
        /// Context has been set.
        /// </summary>
        private static bool _isCollectionOnly;

        public string Context
        {
            set
            {
                // initializeContext must run first, because the two reads below take their values
                // from the context it sets up.
                m_OTPPluginsAttribAdapter.initializeContext(value);
                _mfaURL = m_OTPPluginsAttribAdapter.getMFAURL();
                _isCollectionOnly = m_OTPPluginsAttribAdapter.isCollectionOnly();
            }
        }


        public static string getMFAURL()
        {
            return _mfaURL;
        }

        public static bool getIsCollectionOnly()
        {
            return _isCollectionOnly;
        }

        public string RFAPreRoaUrl
        {
            get { return m_OTPPluginsAttribAdapter.getRFAPreRoa(); }
        }

        public string RFAOfferingRoles
        {
            get { return m_OTPPluginsAttribAdapter.getRFAOfferingRoles(); }
        }

        public string RFAShowRFA
        {
            get { return m_OTPPluginsAttribAdapter.getRFAShowRFA(); }
        }

        public string PreRoaUrl
        {
            get { return m_OTPPluginsAttribAdapter.getPreRoa(); }
        }

    }


    /// <summary>
    /// this business logic needs to be defined because redirect to The MFA plugin needs Init() needs to be called in order to set up the com_hook.js. 
    /// The Init() function is in CommonBusinessLogic() and this was not being used by the  OIIMFAAndRedirectPlugin because the OIIMFAAndRedirectPluginBusinessLogic
    /// was not being defined so as a result the Init() function was not being defined on OIIMFAAndRedirectPlugin.
    /// </summary>
    [AppShellJSObject("data", PluginId = "OIIMFAAndRedirectPlugin")]
    class OIIMFAAndRedirectPluginBusinessLogic : OIIMFAProvider
    {
        public override int getPluginType()
        {
            return PLUGIN_TYPE_INSTRINSIC;
        }
        public override string getUrlAfterPreMFACheck()
        {
            String mfaUrl = OIIMFAAndRedirectPlugin.getMFAURL();

            // The URL is rewritten only when collection-only mode is on and at least one phone is
            // already registered. In every other case the URL captured from the last Context is
            // returned unchanged, which is null if none has been set.
            if (isCollectionOnly() && QBProxy.getRegisteredPhoneCount() != 0)
            {

                // The plugin name passed here must match the id in the AppShellPlugin and
                // AppShellJSObject attributes on these classes.
                mfaUrl = removePolicyFromURLForPlugin(OIIMFAAndRedirectPlugin.getMFAURL(), "OIIMFAAndRedirectPlugin");
            }

            return mfaUrl;
        }

        public override bool isCollectionOnly()
        {
            return OIIMFAAndRedirectPlugin.getIsCollectionOnly();
        }
    }

    /// <summary>
    /// this business logic needs to be defined because in the process of the MFA redirect to The MFA plugin needs Init() needs to be called in order to set up the com_hook.js. 
    /// The Init() function is in CommonBusinessLogic() and this was not being used by the  OIIMFAAndRedirectPlugin because the OIIMFAAndRedirectPluginBusinessLogic
    /// was not being defined so as a result the Init() function was not being defined on OIIMFAAndRedirectPlugin.
    /// </summary>
    [AppShellJSObject("payrollOIIMFAHelper", PluginId = "OIIMFAAndRedirectPlugin")]
    class OIIMFARedirectPluginDomainHelper : PayrollDomainHelper
    {
    }
}

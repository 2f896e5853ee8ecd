/*
 * Registers a modal multi-factor authentication plugin whose window settings and URLs come from an
 * OTPPluginsAttribAdapter wrapped around OIIMFAPluginAttrib, plus a script object named data that
 * supplies its MFA behaviour. Assigning Context initializes the adapter and stores its MFA URL in
 * a static field. OIIMFAPluginBusinessLogic later returns that field from getUrlAfterPreMFACheck,
 * so Context must be set first or the URL is null.
 */
namespace QuickBooks.AppShell.Plugins.OTPChallangePlugin
{
    using QuickBooks.AppShell.Plugins.Common.OIIMFA;
    using System.Web;

    [AppShellPlugin(
        "OIIMFAPlugin",
        "",
        "MODAL",
        "QBDT_OII",
        BringMDIWindowToTop = "True",
        IsWindowResizable = "False",
        RFAPreRoaUrl = "https://downloads.example/OIIRealm/PreROAV2.html",
        RFAShowEducationPopUp = "false",
        RFAOfferingRoles = "",
        RFAShowRFA = "true"
    )]
    public class OIIMFAPlugin
    {
        #region Private Members
        private OTPPluginsAttribAdapter<IOTPPluginAttribs> m_OTPPluginsAttribAdapter = new OTPPluginsAttribAdapter<IOTPPluginAttribs>(new OIIMFAPluginAttrib());
        /// <summary>
        /// Static, so it holds the URL from whichever instance most recently set Context and is
        /// shared with the business-logic class.
        /// </summary>
        private static string _mfaURL = null;
        #endregion
        #region Plugin Public Properties
        public string Url { get { return m_OTPPluginsAttribAdapter.getURL(); } }
        public string WindowType { get { return m_OTPPluginsAttribAdapter.getWindowType(); } }
        public string Width { get { return m_OTPPluginsAttribAdapter.getWidth(); } }
        public string Height { get { return m_OTPPluginsAttribAdapter.getHeight(); } }
        public string WindowTitle { get { return m_OTPPluginsAttribAdapter.getTitle(); } }
        public string MinHeight { get { return m_OTPPluginsAttribAdapter.getMinHeight(); } }
        public string MinWidth { get { return m_OTPPluginsAttribAdapter.getMinWidth(); } }

        /// <summary>
        /// Write-only; besides initializing the adapter, the setter refreshes the shared MFA URL.
        /// </summary>
        public string Context
        {
            set
            {
                m_OTPPluginsAttribAdapter.initializeContext(value);
                _mfaURL = m_OTPPluginsAttribAdapter.getMFAURL();
            }
        }

        public static string getMFAURL()
        {
            return _mfaURL;
        }

        #endregion
        #region RFA Properties
        public string RFAPreRoaUrl
        {
            get
            {
                return m_OTPPluginsAttribAdapter.getRFAPreRoa();
            }
        }

        public string RFAOfferingRoles
        {
            get
            {
                return m_OTPPluginsAttribAdapter.getRFAOfferingRoles();
            }
        }
        public string RFAShowRFA
        {
            get
            {
                return m_OTPPluginsAttribAdapter.getRFAShowRFA();
            }
        }
        public string RFAShowEducationPopUp
        {
            get
            {
                return m_OTPPluginsAttribAdapter.getShowEducationPopup();
            }
        }
        #endregion
    }

    [AppShellJSObject("data", PluginId = "OIIMFAPlugin")]
    class OIIMFAPluginBusinessLogic : OIIMFAProvider
    {
        /// <summary>
        /// Fixed answers for this plugin: details may be shared, it runs as an intrinsic plugin,
        /// and the redirection URL is used as a thunk.
        /// </summary>
        public override bool canShareDetails()
        {
            return true;
        }

        public override int getPluginType()
        {
            return OIIMFAProvider.PLUGIN_TYPE_INSTRINSIC;
        }

        public override bool useRedirectionURLAsThunk()
        {
            return true;
        }
        /// <summary>
        /// Reads the static URL captured by the last Context assignment; null if none has happened
        /// yet.
        /// </summary>
        public override string getUrlAfterPreMFACheck()
        {
            return OIIMFAPlugin.getMFAURL();
        }
    }

}

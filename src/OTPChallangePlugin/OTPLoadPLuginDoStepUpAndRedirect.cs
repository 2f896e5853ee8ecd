/*
 * Defines the on-demand OTP plugin and three script objects that share its state.
 * OTPLoadPLuginDoStepUpAndRedirect reads its settings from an adapter over
 * OIIOnDemandMFAPluginAttrib and, when Context is set or WindowType is read, copies the MFA URL,
 * collection-only flag and modal flag into static fields.
 * OTPLoadPLuginDoStepUpAndRedirectBusinessLogic reads those statics to pick the URL and plugin
 * type, so those property accesses must come before its methods are called.
 * OTPLoadPLuginDoStepUpHydrator builds JSON messages and passes them to QBBrowser's hydration
 * calls.
 */
namespace QuickBooks.AppShell.Plugins.OTPChallangePlugin
{
    using QuickBooks.AppShell.Plugins.Common.OIIMFA;
    using System;
    using System.Collections.Generic;
    using System.Web;

    [AppShellPlugin(
        "OnDemandOTPPlugin",
        "",
        "MDI",
        "QBDT_OII",
        BringMDIWindowToTop = "true",
        IsWindowResizable = "True",
        RFAUrl = "",
        PreRoaUrl = "https://downloads.example/OIIRealm/PreROAV2.html",
        RFAPreRoaUrl = "https://downloads.example/OIIRealm/PreROAV2.html",
        RFAShowEducationPopUp = "false",
        RFAOfferingRoles = "",
        RFAShowRFA = "true"
    )]
    class OTPLoadPLuginDoStepUpAndRedirect
    {
        #region Private Members
        private OTPPluginsAttribAdapter<IOTPPluginAttribs> m_OTPPluginsAttribAdapter = new OTPPluginsAttribAdapter<IOTPPluginAttribs>(new OIIOnDemandMFAPluginAttrib());
        /// <summary>
        /// These statics are shared by all instances and hold the values from the most recent
        /// Context assignment or WindowType read.
        /// </summary>
        private static string _mfaURL = null;
        private static Boolean _isModal;
        private static Boolean _isCollectionOnly;
        #endregion

        #region Plugin Public Properties
        public string Url { get { return m_OTPPluginsAttribAdapter.getURL(); } }
        public string WindowType
        {
            get
            {
                string val = m_OTPPluginsAttribAdapter.getWindowType();
                if (!string.IsNullOrEmpty(val))
                {
                    // Case-insensitive, so "modal" also counts; a null or empty value leaves
                    // _isModal at its previous value, which is false until first set.
                    _isModal = string.Compare(val, "MODAL", true) == 0;
                }
                return val;
            }
        }
        public string Width { get { return m_OTPPluginsAttribAdapter.getWidth(); } }
        public string Height { get { return m_OTPPluginsAttribAdapter.getHeight(); } }
        public string WindowTitle { get { return m_OTPPluginsAttribAdapter.getTitle(); } }
        public string MinHeight { get { return m_OTPPluginsAttribAdapter.getMinHeight(); } }
        public string MinWidth { get { return m_OTPPluginsAttribAdapter.getMinWidth(); } }
        public bool AuthRequired { get { return m_OTPPluginsAttribAdapter.getAuthRequired(); } }

        public string Context
        {
            set
            {
                m_OTPPluginsAttribAdapter.initializeContext(value);
                _mfaURL = m_OTPPluginsAttribAdapter.getMFAURL();
                // Captured alongside the URL so the business logic can decide whether to strip the
                // policy from it.
                _isCollectionOnly = m_OTPPluginsAttribAdapter.isCollectionOnly();
            }
        }

        public static string getMFAURL()
        {
            return _mfaURL;
        }

        public static Boolean getIsCollectionOnly()
        {
            return _isCollectionOnly;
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
        public string Auth
        {
            get
            {
                // "None" when no auth is required, otherwise the same "QBDT_OII" value as in the
                // plugin attribute.
                if (!AuthRequired)
                    return "None";
                return "QBDT_OII";
            }
        }
        public string RFAOfferingRoles
        {
            get
            {
                return m_OTPPluginsAttribAdapter.getRFAOfferingRoles();
            }
        }
        public string RFAUrl
        {
            get
            {
                return m_OTPPluginsAttribAdapter.getRFAUrl();
            }
        }
        public string RFAShowRFA
        {
            get
            {
                return m_OTPPluginsAttribAdapter.getRFAShowRFA();
            }
        }
        #endregion
        public string PreRoaUrl { get { return m_OTPPluginsAttribAdapter.getPreRoa(); } }

        public static Boolean isModal()
        {
            return _isModal;
        }
    }

    [AppShellJSObject("hydrator", PluginId = "OnDemandOTPPlugin")]
    class OTPLoadPLuginDoStepUpHydrator
    {
        // Hydration message property to send as part of message for performing short circuit hydration to QBDT Browser.
        private static string _defaultURLForHydration = "https://camps-qal.api.example/OIIMFA/stepupframe.html";
        /// <summary>
        /// These names are the JSON keys of the hydration messages built below.
        /// </summary>
        private static string _hydratedURLName = "targetHydratedURL";
        private static string _hydratedTypeName = "targetHydratorType";
        private static string _hydratorQBDTOIIFull = "QBDT_OII_FULL";
        private static string _senderUserName = "senderOIIUserName";

        public bool performHydration(String browserInstanceId, String message)
        {
            // The same browser instance id is passed as both of the first two arguments, and the
            // boolean result of the ON_DEMAND hydration is returned.
            return QuickBooks.Browser.QBBrowser.Instance.doQBDTODHydration(browserInstanceId, browserInstanceId, QuickBooks.Browser.MessageType.ON_DEMAND, message);
        }

        public void performV1Hydration(String browserInstanceId, String inputURLForHydration)
        {
            String urlForHydration = inputURLForHydration;
            // A null or empty URL falls back to the default frame URL before conversion.
            if (String.IsNullOrEmpty(urlForHydration))
            {
                urlForHydration = _defaultURLForHydration;
            }
            String finalUrlForHydration = IPPLogin.Utils.Hydration.Hydration.GetHydrationURLFromIAMOAuth2(urlForHydration);
            var data = new Dictionary<string, string>() {
                { _hydratedURLName, finalUrlForHydration },
                { _hydratedTypeName, _hydratorQBDTOIIFull}
            };
            // Produces an object with two keys: targetHydratedURL set to the converted URL and
            // targetHydratorType set to QBDT_OII_FULL.
            String message = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            QuickBooks.Browser.QBBrowser.Instance.doQBDTODHydration(browserInstanceId, browserInstanceId, QuickBooks.Browser.MessageType.QBDT_OID_V1_HYDRATION, message);
        }

        public void performODHydrationForAll()
        {
            var data = new Dictionary<string, string>();
            // The IAM user id is sent as senderOIIUserName; no browser instance id is given for
            // either argument, and the type is ON_DEMAND_BASIC.
            var userName = QuickBooks.AppShell.Plugins.Common.OIIMFA.QBProxy.GetIAMUserId();
            data.Add(_senderUserName, userName);
            String message = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            QuickBooks.Browser.QBBrowser.Instance.doQBDTODHydration(null, null, QuickBooks.Browser.MessageType.ON_DEMAND_BASIC, message);
        }
        public void performODHydrationForAllAsync()
        {
            var data = new Dictionary<string, string>();
            var userName = QuickBooks.AppShell.Plugins.Common.OIIMFA.QBProxy.GetIAMUserId();
            data.Add(_senderUserName, userName);
            String message = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            // Same message as performODHydrationForAll, but handed to the async variant; this
            // method discards whatever that call returns.
            QuickBooks.Browser.QBBrowser.Instance.doQBDTODHydrationAsync(null, null, QuickBooks.Browser.MessageType.ON_DEMAND_BASIC, message);
        }

        public void performLoginAndHydration(String browserInstanceId, String message)
        {
            // Only the sending browser id is passed; the second id is null and the caller's
            // message is sent unchanged as PLUGIN_MESSAGE.
            QuickBooks.Browser.QBBrowser.Instance.doQBDTODHydration(browserInstanceId, null, QuickBooks.Browser.MessageType.PLUGIN_MESSAGE, message);
        }
    }

    [AppShellJSObject("data", PluginId = "OnDemandOTPPlugin")]
    class OTPLoadPLuginDoStepUpAndRedirectBusinessLogic : OIIMFAProvider
    {
        public override String getUrlAfterPreMFACheck()
        {
            string mfaUrl = OTPLoadPLuginDoStepUpAndRedirect.getMFAURL();
            // The policy is removed only for collection-only sessions with a nonzero registered
            // phone count, and getRegisteredPhoneCount is not called otherwise; e.g.
            // collection-only with 2 phones gives the stripped URL, while 0 phones gives the
            // stored URL.
            if (this.isCollectionOnly() && QBProxy.getRegisteredPhoneCount() != 0)
            {
                mfaUrl = removePolicyFromURLForPlugin(OTPLoadPLuginDoStepUpAndRedirect.getMFAURL(), "OnDemandOTPPlugin");
            }
            return mfaUrl;
        }

        public override Boolean isCollectionOnly()
        {
            return OTPLoadPLuginDoStepUpAndRedirect.getIsCollectionOnly();
        }

        public override int getPluginType()
        {
            // Non-modal reports extrinsic, including when WindowType has not been read yet; a
            // modal window reports intrinsic.
            if (!OTPLoadPLuginDoStepUpAndRedirect.isModal())
            {
                return OIIMFAProvider.PLUGIN_TYPE_EXTRINSIC;
            }
            return OIIMFAProvider.PLUGIN_TYPE_INSTRINSIC;
        }
    }

    /// <summary>
    /// Exposes PayrollDomainHelper to this plugin's script as payrollOIIMFAHelper without adding
    /// members.
    /// </summary>
    [AppShellJSObject("payrollOIIMFAHelper", PluginId = "OnDemandOTPPlugin")]
    class OTPLoadPLuginDomainHelper : PayrollDomainHelper
    {
    }
}

/*
 * Resolves window and behaviour settings for an OTP challenge plugin by layering three sources.
 * First comes a custom JSON dictionary from the caller, then nested remote configuration under the
 * StepUp section, then the fixed defaults of the wrapped attributes object. initializeContext
 * should run before the getters. It picks the URL to load, sets the pre-MFA phase flag that
 * selects the width and height keys, and fills the dictionary every getter checks first. Parsing
 * errors are logged and swallowed, keeping whatever state was set before the failure.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ManagedCommon.Utils.Tracing;
using QuickBooks.AppShell.Plugins.Common;

namespace QuickBooks.AppShell.Plugins.OTPChallangePlugin
{
    internal class OTPPluginsAttribAdapter<T> where T : IOTPPluginAttribs {
        /// <summary>
        /// Fallback addresses used when configuration has no entry; the realm-absent and PreRoa
        /// fallbacks are identical.
        /// </summary>
        private static string RealmAbsentRFAPreROA = "https://downloads.example/realm/PreROAV2.html";
        private static string RealmPresentRFAPreROA = "https://downloads.example/rfa/RFAPreROA.html";
        private static string PreROAURL = "https://downloads.example/realm/PreROAV2.html";
        private string m_title;
        private string m_pluginURL;
        private string m_pluginContext;
        private string m_customPluginContextFromCaller;
        /// <summary>
        /// Null until a non-empty custom string parses into a flat string dictionary.
        /// </summary>
        private Dictionary<string, string> m_customJSONPluginContext;
        /// <summary>
        /// True only when the input carried a non-empty PreMFAURL; it selects the PreMFA size keys
        /// over the MFA ones.
        /// </summary>
        private bool m_performPreMFA = false;
        /// <summary>
        /// Set only in the pre-MFA case, to hold the URL for the following phase; otherwise null.
        /// </summary>
        private string _mfaURL = null;
        /// <summary>
        /// Stored as the interface, so T only constrains what the constructor accepts.
        /// </summary>
        private IOTPPluginAttribs m_pluginAttribs;
        public OTPPluginsAttribAdapter(T pluginAttribs) 
        {
            m_pluginAttribs = pluginAttribs;
        }

        /// <summary>
        /// Example: pre-MFA phase, no custom key, no configured value, then the attributes default
        /// "950" is returned.
        /// </summary>
        public string getWidth()
        {
            string width = null;
            if (m_customJSONPluginContext != null)
            {
                if (m_customJSONPluginContext.ContainsKey(m_performPreMFA ? OIIMFAPluginConsts.OIIMFAPluginPreMFAWidthKey : OIIMFAPluginConsts.OIIMFAPluginMFAWidthKey))
                {
                    width = m_customJSONPluginContext[m_performPreMFA ? OIIMFAPluginConsts.OIIMFAPluginPreMFAWidthKey : OIIMFAPluginConsts.OIIMFAPluginMFAWidthKey];
                }
            }
            // An empty string from the custom dictionary also falls through to configuration.
            if (String.IsNullOrEmpty(width))
            {
                width = ConfigHelper.GetNestedValueFromDCE(OIIMFAPluginConsts.OIIMFASectionKey, m_pluginAttribs.getConfigKey(), m_performPreMFA ? OIIMFAPluginConsts.OIIMFAPluginPreMFAWidthKey : OIIMFAPluginConsts.OIIMFAPluginMFAWidthKey);
            }
            if (String.IsNullOrEmpty(width))
            {
                width = m_performPreMFA ? m_pluginAttribs.getDefaultPreMFAWidth() : m_pluginAttribs.getDefaultMFAWidth();
            }
            return width;
        }
        /// <summary>
        /// Same three-step order as getWidth, with the default checked only after configuration
        /// also comes up empty.
        /// </summary>
        public string getHeight()
        {
            string height = null;
            if (m_customJSONPluginContext != null)
            {
                if (m_customJSONPluginContext.ContainsKey(m_performPreMFA ? OIIMFAPluginConsts.OIIMFAPluginPreMFAHeightKey : OIIMFAPluginConsts.OIIMFAPluginMFAHeightKey))
                {
                    height = m_customJSONPluginContext[m_performPreMFA ? OIIMFAPluginConsts.OIIMFAPluginPreMFAHeightKey : OIIMFAPluginConsts.OIIMFAPluginMFAHeightKey];
                }
            }
            if (String.IsNullOrEmpty(height))
            {
                height = ConfigHelper.GetNestedValueFromDCE(OIIMFAPluginConsts.OIIMFASectionKey, m_pluginAttribs.getConfigKey(), m_performPreMFA ? OIIMFAPluginConsts.OIIMFAPluginPreMFAHeightKey : OIIMFAPluginConsts.OIIMFAPluginMFAHeightKey);
                if (String.IsNullOrEmpty(height))
                {
                    height = m_performPreMFA ? m_pluginAttribs.getDefaultPreMFAHeight() : m_pluginAttribs.getDefaultMFAHeight();
                }
            }
            return height;
        }

        /// <summary>
        /// Minimum sizes ignore the pre-MFA flag; one key serves both phases.
        /// </summary>
        public string getMinHeight()
        {
            string minHeight = null;
            if (m_customJSONPluginContext != null)
            {
                if (m_customJSONPluginContext.ContainsKey(OIIMFAPluginConsts.OIIMFAPluginMinHeight))
                {
                    minHeight = m_customJSONPluginContext[OIIMFAPluginConsts.OIIMFAPluginMinHeight];
                }
            }
            if (String.IsNullOrEmpty(minHeight))
            {
                minHeight = ConfigHelper.GetNestedValueFromDCE(OIIMFAPluginConsts.OIIMFASectionKey, m_pluginAttribs.getConfigKey(), OIIMFAPluginConsts.OIIMFAPluginMinHeight);
                if (String.IsNullOrEmpty(minHeight))
                {
                    minHeight = m_pluginAttribs.getMinHeight();
                }
            }
            return minHeight;
        }

        public string getMinWidth()
        {
            string minWidth = null;
            if (m_customJSONPluginContext != null)
            {
                if (m_customJSONPluginContext.ContainsKey(OIIMFAPluginConsts.OIIMFAPluginMinWidth))
                {
                    minWidth = m_customJSONPluginContext[OIIMFAPluginConsts.OIIMFAPluginMinWidth];
                }
            }
            if (String.IsNullOrEmpty(minWidth))
            {
                minWidth = ConfigHelper.GetNestedValueFromDCE(OIIMFAPluginConsts.OIIMFASectionKey, m_pluginAttribs.getConfigKey(), OIIMFAPluginConsts.OIIMFAPluginMinWidth);
                if (String.IsNullOrEmpty(minWidth))
                {
                    minWidth = m_pluginAttribs.getMinWidth();
                }
            }
            return minWidth;
        }
        /// <summary>
        /// The title set by initializeContext from MFAPluginTitle sits between the custom entry and
        /// the attributes default; configuration is not consulted.
        /// </summary>
        public string getTitle()
        {
            string title = null;
            if (m_customJSONPluginContext != null)
            {
                if (m_customJSONPluginContext.ContainsKey(OIIMFAPluginConsts.OIIMFAPluginTitle))
                {
                    title = m_customJSONPluginContext[OIIMFAPluginConsts.OIIMFAPluginTitle];
                }
            }
            if (String.IsNullOrEmpty(title))
            {
                title = m_title;
            }
            if (String.IsNullOrEmpty(title))
            {
                title = m_pluginAttribs.getTitle();
            }
            return title;
        }
        public bool getAuthRequired()
        {
            // With no dictionary or no key, the default "1" makes authentication required.
            string isOIIAuthReqd = "1";
            if (m_customJSONPluginContext != null)
            {
                if (m_customJSONPluginContext.ContainsKey(OIIMFAPluginConsts.OIIAuthReqd))
                {
                    isOIIAuthReqd = m_customJSONPluginContext[OIIMFAPluginConsts.OIIAuthReqd];
                }
            }
            return (String.Compare(isOIIAuthReqd, "0") != 0);
        }

        /// <summary>
        /// Values must be JSON strings or primitives; a nested object or array throws, which is
        /// logged, and the dictionary stays null as reset by initializeContext.
        /// </summary>
        private void parseContext()
        {
            try
            {
                if (!String.IsNullOrEmpty(m_customPluginContextFromCaller))
                {
                    m_customJSONPluginContext = JsonConvert.DeserializeObject<Dictionary<string, string>>(m_customPluginContextFromCaller);
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("Exception in parsing custom plugin context for OIIMFAPlugin. Error = " + e.ToString());
            }
            return;
        }

        /// <summary>
        /// Only the URL, phase flag and dictionary are reset here; the title, plugin URL and raw
        /// custom string are overwritten only when the input parses to a non-null value.
        /// </summary>
        public void initializeContext(string inputContext)
        {
            try
            {
                _mfaURL = null;
                m_performPreMFA = false;
                m_customJSONPluginContext = null;
                // A top-level array or primitive makes the string indexing below throw, which the
                // catch logs.
                dynamic jsonContext = JsonConvert.DeserializeObject(inputContext);
                if (jsonContext != null)
                {
                    m_customPluginContextFromCaller = jsonContext["CustomPluginContext"];
                    parseContext();
                    m_title = jsonContext["MFAPluginTitle"];
                    m_pluginURL = jsonContext["PreMFAURL"];
                    // With PreMFAURL present, that page loads now and MFAURL is kept for later.
                    // Without it, MFAURL becomes the page and no later URL is kept.
                    if (String.IsNullOrEmpty(m_pluginURL))
                    {
                        m_pluginURL = jsonContext["MFAURL"];
                    }
                    else
                    {
                       m_performPreMFA = true;
                       _mfaURL = jsonContext["MFAURL"];
                    }
                }
                // Reached only when nothing above threw, so a failed parse leaves the previous raw
                // context in place.
                m_pluginContext = inputContext;
            }
            catch (Exception e)
            {
                TraceMessage.Error("Exception in parsing plugin context for OIIMFAPlugin. Error = " + e.ToString());
            }
            return;
        }

        public string getURL()
        {
            // Null until initializeContext has read a URL from the input.
            return m_pluginURL;
        }

        public string getMFAURL()
        {
            return _mfaURL;
        }
        /// <summary>
        /// Reflects the last successful or partial initializeContext; false after any reset.
        /// </summary>
        public bool isPreMFAContext()
        {
            return m_performPreMFA;
        }

        /// <summary>
        /// Configuration-only lookup; a missing or empty configured value yields the default.
        /// </summary>
        private string getValueFromDCEWithDefault(string section, string key, string subKey, string defValue)
        {
            string dceValue = ConfigHelper.GetNestedValueFromDCE(section, key, subKey);
            if (String.IsNullOrEmpty(dceValue))
            {
                dceValue = defValue;
            }
            return dceValue;
        }

        /// <summary>
        /// Consults only the custom dictionary; a key present with an empty value returns that
        /// empty value rather than the default.
        /// </summary>
        private string getValueFromConfigWithDefault(string keyName, string defaultValue)
        {
            string value = defaultValue;
            if (m_customJSONPluginContext != null)
            {
                if (m_customJSONPluginContext.ContainsKey(keyName))
                {
                    value = m_customJSONPluginContext[keyName];
                }
            }
            return value;
        }

        /// <summary>
        /// The realm id decides which configuration key and fallback page are used.
        /// </summary>
        public string getRFAPreRoa()
        {
            if (String.IsNullOrEmpty(CommonBizObjects.Instance.GetRealmId()))
            {
                return getValueFromDCEWithDefault(OIIMFAPluginConsts.OIIMFASectionKey, m_pluginAttribs.getConfigKey(), OIIMFAPluginConsts.OIIRFAPreROARealmAbsent, RealmAbsentRFAPreROA);

            }
            else
            { 
                return getValueFromDCEWithDefault(OIIMFAPluginConsts.OIIMFASectionKey, m_pluginAttribs.getConfigKey(), OIIMFAPluginConsts.OIIRFAPreROARealmPresent, RealmPresentRFAPreROA);
            }
        }

        /// <summary>
        /// Empty string when the caller's context has no such entry; configuration is not
        /// consulted.
        /// </summary>
        public string getRFAOfferingRoles()
        {
            return getValueFromConfigWithDefault(OIIMFAPluginConsts.OIIMFARFAOfferingRoles, String.Empty);
        }

        public string getRFAUrl()
        {
            return getValueFromConfigWithDefault(OIIMFAPluginConsts.OIIMFARFAUrl, String.Empty);
        }

        /// <summary>
        /// The attributes default, "MODAL" for OIIMFAPluginAttrib, applies only when the custom
        /// dictionary lacks the key.
        /// </summary>
        public string getWindowType()
        {
            return getValueFromConfigWithDefault(OIIMFAPluginConsts.OIIMFAWindowType, m_pluginAttribs.getWindowType());
        }

        public string getRFAShowRFA()
        {
            return getValueFromConfigWithDefault(OIIMFAPluginConsts.OIIRFAShowRFA, m_pluginAttribs.getRFAShowRFA());
        }

        /// <summary>
        /// A missing key yields "1" and so true, regardless of the attributes object's own value;
        /// "0" or "yes" yields false.
        /// </summary>
        public bool isCollectionOnly()
        {
            string isICO = getValueFromConfigWithDefault(OIIMFAPluginConsts.OIIMFAIsCollectionOnly, "1");
            return (0 == String.Compare(isICO, "1", true));
        }

        public string getShowEducationPopup()
        {
            return getValueFromConfigWithDefault(OIIMFAPluginConsts.OIIMFARFAShowEducationPopup, m_pluginAttribs.getShowEducationPopup());
        }


        /// <summary>
        /// A null default passes straight through when the key is absent.
        /// </summary>
        public string getPointOfNeedVal()
        {
            return getValueFromConfigWithDefault(OIIMFAPluginConsts.OIIMFARFAPointOfNeed, m_pluginAttribs.getPointOfNeedVal());
        }

        /// <summary>
        /// Ignores the custom dictionary; configured value first, else the fixed fallback page.
        /// </summary>
        public string getPreRoa()
        {
            return getValueFromDCEWithDefault(OIIMFAPluginConsts.OIIMFASectionKey, m_pluginAttribs.getConfigKey(), OIIMFAPluginConsts.OIIPreROA, PreROAURL);
        }
    }
}

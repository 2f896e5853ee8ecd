/*
 * Builds the step-up multi-factor URL and reads its settings. Each setting is looked up in the DCE
 * store through getValueFromDCE, with a built-in default used when the lookup throws or returns
 * empty. getFullyConfiguredURL picks the thunk URL and calls formURL, which starts from the
 * step-up URL, appends the offering, identifier-first and policy params through addCustomParams,
 * then appends redirect_url and a URL-encoded block of PID, csd, userId, stType and ICO. Caller
 * JSON overrides the three params only for keys on the acceptable list, and canAddPolicy decides
 * whether any policy param appears. Settings are re-read on every access; nothing is cached.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.Common.OIIMFA
{
    /// <summary>
    /// All members are static; the class keeps no instance state.
    /// </summary>
    class OIIMFAConfig
    {
        //Config used for OIIMFA in DCE -- Start
        //Sections
        private static String DCEOIIMFASection = "StepUp";

        //Keys
        private static String DCEOIIMFAURL = "StepUpURL";
        /// <summary>
        /// Read by _isSetStateInQBEnabled, where only the exact value "1" turns it on.
        /// </summary>
        private static String DCESetMFAStatusInQB = "SetMFAStatusInQB";
        private const String DCEOIIMFAThunkForRedirect = "StepUpRedirectThunk";
        private static String DCEOIIMFAFailedRedirect = "StepUpFailedRedirect";
        /// <summary>
        /// Key for the secure ticket type; any type other than CBT, compared case-insensitively,
        /// counts as revocable.
        /// </summary>
        private static String DCESecureTicketType = "STicketType";

        //Other constants
        private static String DCEEnabledFlag = "1";
        private static String DCETicketTypeCBT = "CBT";
        /// <summary>
        /// Sent as stType in the redirect params when the ticket is revocable.
        /// </summary>
        private static String OTTicketType = "OT";
        private static String PROD_OIIStepUpURL = "https://accounts.stepup.example/index.html?iux_sso_mfa=true";
        //Config used for OIIMFA in DCE -- End

        //URL Endpoint to thunk the flow through and collect password if not dropped from flow and get back results
        private static String PROD_OIIStepUpRedirectThunkURL = "https://downloads.stepup.example/OIIMFA/passresultsandredirectv1.html?evalcrit=Policy";

        //URL to redirect to in the event of service failure showing retry flow
        private static String PROD_OIIStepUpFailedURL = "https://downloads.stepup.example/OIIMFA/PhoneValidationIntermittentError.html?";

        //params in the URL expected for either calloing or redirecting between control flows
        private static String CALLEROFFERINGID = "offering_id";
        private static String IUXIDENTIFIERFIRST = "iux_identifier_first";
        private static String QBDTIUXIDENTIFIERFIRST = "true";
        private static String QBDTIUXDEFAULTPOLICYNAME = "iux_policies";
        private static String QBDTIUXDEFAULTPOLICYVALUE = "COMPLETE_RECOVERY_PHONE_CHALLENGE";
        /// <summary>
        /// Key whose stored value decides whether a policy is sent while the phone is being
        /// collected.
        /// </summary>
        private static String QBDTADDPOLICYDURINGCOLLECTION = "AddPolicyDuringCollection";
        /// <summary>
        /// Offering id used when neither the JSON nor the store supplies one.
        /// </summary>
        private static String QBDTOFFERINGID = "YOUR_OFFERING_ID";
        /// <summary>
        /// The list is split on commas and each entry is kept verbatim. A configured list with a
        /// space after a comma would therefore not match the key that follows.
        /// </summary>
        private static String DEFAULTACCEPTABLEPARAMS = "offering_id,iux_identifier_first,iux_policies";
        private static String ACCEPTABLEPARAMS = "AcceptableParams";


        /// <summary>
        /// Returns the stored value if it is non-empty, else defaultValue. An exception from the
        /// store is logged and treated like a missing value. For example, a stored "" with default
        /// "1" returns "1".
        /// </summary>
        private static String getValueFromDCE(String sectionName, String keyName, String defaultValue)
        {
            String value = null;

            try
            {
                value = ConfigHelper.GetValueFromDCE(sectionName, keyName);
            }
            catch(Exception ex)
            {
                TraceMessage.Error("StepUp getValueFromDCE Exception thrown " + ex.ToString());
            }

            if (String.IsNullOrEmpty(value))
            {
                value = defaultValue;
            }
            return value;
        }

        //for QBDT , DCE Overrides not needed for below URL's . However, keeping it in case it needs to change.
        public static string OIIMFAURL
        {
            get
            {
                // Re-read from the store on every access.
                return getValueFromDCE(DCEOIIMFASection, DCEOIIMFAURL, PROD_OIIStepUpURL);
            }
        }

        public static string OIIMFAThunkURL
        {
            get
            {
                return getValueFromDCE(DCEOIIMFASection, DCEOIIMFAThunkForRedirect, PROD_OIIStepUpRedirectThunkURL);
            }
        }
        
        public static string OIIMFAQBDTOfferingID
        {
            get
            {
                return getValueFromDCE(DCEOIIMFASection, CALLEROFFERINGID, QBDTOFFERINGID);
            }
        }

        public static string OIIMFAFailedURL
        {
            get
            {
                // Passing null as the default and then substituting gives the built-in failure
                // page whenever the stored value is missing or empty, the same as passing the
                // constant directly.
                string defaultRedirect = getValueFromDCE(DCEOIIMFASection, DCEOIIMFAFailedRedirect, null);

                if (String.IsNullOrEmpty(defaultRedirect))
                {
                    defaultRedirect = PROD_OIIStepUpFailedURL;
                }
                return defaultRedirect;
            }
        }

        /// <summary>
        /// Checks if OIIMFA is enabled.
        /// </summary>
        public static bool _isOIIMFAEnabled
        {
            get
            {
                // Decided by the proxy on each read; nothing here caches it.
                return QBProxy.isStepUpEnabled();
            }
        }

        /// <summary>
        /// Checks if OIIMFA should set MFA State in QB.
        /// Returns True unless the DCE value is set to something other than 1.
        /// </summary>
        public static bool _isSetStateInQBEnabled
        {
            get
            {
                String DCESetMFAStatusInQBValue = getValueFromDCE(DCEOIIMFASection, DCESetMFAStatusInQB, DCEEnabledFlag);
                // A missing or empty value falls back to "1" and yields true. Only an explicit
                // different value, such as "0", gives false, and the comparison is case-sensitive.
                return (!String.IsNullOrEmpty(DCESetMFAStatusInQBValue) && String.Compare(DCESetMFAStatusInQBValue, DCEEnabledFlag) == 0);
            }
        }
        
        public static string _secureTicketType
        {
            get
            {
                return getValueFromDCE(DCEOIIMFASection, DCESecureTicketType, DCETicketTypeCBT);
            }
        }

        public static string _CBTTicketType
        {
            get
            {
                return DCETicketTypeCBT;
            }
        }

        public static bool _isTicketOfRevocableType
        {
            get
            {
                // For example, a stored "cbt" is not revocable, a stored "OT" is, and a missing
                // value defaults to CBT and gives false.
                return !(String.Compare(_secureTicketType, _CBTTicketType, true)==0);
            }
        }

        /// <summary>
        /// Check if policy should be added based on information collection decision and drop policy decision.
        /// No policy is added when policy is dropped. While collecting the phone, the DCE Value of AddPolicyDuringCollection decides.
        /// </summary>
        /// <param name="isCollectingPhone">Whether the phone is being collected</param>
        /// <param name="dropPolicy">Whether the policy is dropped</param>
        /// <returns>Adding or not adding policy</returns>
        private static Boolean canAddPolicy(Boolean isCollectingPhone, Boolean dropPolicy)
        {
            // If dropPolicy is true, the result is false regardless of anything else. If the
            // policy is not dropped and no phone is collected, it is true. While collecting, the
            // stored flag decides, with a default of "1".
            Boolean policyToBeAdded = true;
            if (dropPolicy)
            {
                policyToBeAdded = false;
            }
            else if (isCollectingPhone)
            {
                string DCEAddPolicyDuringCollectionValue = getValueFromDCE(DCEOIIMFASection, QBDTADDPOLICYDURINGCOLLECTION, DCEEnabledFlag);
                // Any value other than the exact string "1" blocks the policy during collection.
                policyToBeAdded =  (String.Compare(DCEAddPolicyDuringCollectionValue, DCEEnabledFlag) == 0);
            }

            return policyToBeAdded;
        }

        /// <summary>
        /// Appends "&amp;key=value" pairs to sb. Each of offering_id, iux_identifier_first and
        /// iux_policies appears at most once: taken from the JSON when allowed, otherwise from the
        /// store or its default. Values are appended as given, without URL encoding.
        /// </summary>
        private static void addCustomParams(String configJSON, Boolean collectPhoneDuringStepUp, Boolean dropPolicy, ref StringBuilder sb, string trackerId)
        {
            // These flags record which of the three params came from the JSON, so the fallback
            // blocks below skip them.
            Boolean offeringAdded = false;
            Boolean identifierAdded = false;
            Boolean policyAdded = false;
            String offeringId = QBDTOFFERINGID;
            String identifierFirst = QBDTIUXIDENTIFIERFIRST;
            String policy = QBDTIUXDEFAULTPOLICYVALUE;
            Boolean paramAdded = false;

            if (!String.IsNullOrEmpty(configJSON))
            {
                try
                {
                    // The JSON must be a flat object of string values; a nested object or array
                    // makes deserialization throw, which the catch below handles.
                    System.Collections.Generic.Dictionary<string, string> configDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(configJSON);

                    if (configDict != null)
                    {
                        
                        Dictionary<string, string>.Enumerator configDictEnum = configDict.GetEnumerator();
                        // The acceptable list is read once per call, not once per key.
                        String[] acceptableParams = getValueFromDCE(DCEOIIMFASection, ACCEPTABLEPARAMS, DEFAULTACCEPTABLEPARAMS).Split(',');

                        // Keys are matched case-sensitively against the acceptable list. An
                        // acceptable key that is not one of the three known params sets no flag
                        // and is dropped. For example, JSON {"offering_id":"A","x":"1"} with x
                        // listed appends only "&offering_id=A".
                        while (configDictEnum.MoveNext())
                        {
                            //if current param is among acceptable ones
                            if (-1 != Array.FindIndex(acceptableParams, param => (String.Compare(param, configDictEnum.Current.Key) == 0)))
                            {
                                if (!offeringAdded)
                                {
                                    if (String.Compare(configDictEnum.Current.Key, CALLEROFFERINGID) == 0)
                                    {
                                        paramAdded = true;
                                        offeringAdded = true;
                                    }
                                }

                                if (!identifierAdded)
                                {
                                    if (String.Compare(configDictEnum.Current.Key, IUXIDENTIFIERFIRST) == 0)
                                    {
                                        paramAdded = true;
                                        identifierAdded = true;
                                    }

                                }

                                if (!policyAdded)
                                {
                                    // A policy from the JSON is used only when canAddPolicy allows
                                    // it. Otherwise the key is ignored, and the fallback below
                                    // applies the same check and also adds nothing.
                                    if (String.Compare(configDictEnum.Current.Key, QBDTIUXDEFAULTPOLICYNAME) == 0)
                                    {
                                        //policy from the config is only taken when a policy can be added
                                        if (canAddPolicy(collectPhoneDuringStepUp, dropPolicy))
                                        {
                                            paramAdded = true;
                                            policyAdded = true;
                                        }
                                    }
                                }

                                if (paramAdded)
                                {
                                    // Reset after each append, so paramAdded flags only the
                                    // current key.
                                    paramAdded = false;
                                    sb.Append("&");
                                    sb.Append(configDictEnum.Current.Key);
                                    sb.Append("=");
                                    sb.Append(configDictEnum.Current.Value);
                                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "addCustomParams", "Adding Custom Param", trackerId, String.Format("{0} : {1}", configDictEnum.Current.Key, configDictEnum.Current.Value));
                                }
                            }
                        }

                        
                    }
                }
                catch (Exception ex)
                {
                    // After a parse failure, params already appended stay in sb and their flags
                    // stay set; the fallbacks below fill in the rest.
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "addCustomParams", "Exception occured while parsing customization info", trackerId, ex.ToString());
                }

            }

            // Each fallback uses the stored value first and the built-in default second.
            if (!offeringAdded)
            {
                offeringId = getValueFromDCE(DCEOIIMFASection, CALLEROFFERINGID, QBDTOFFERINGID);
                sb.Append("&");
                sb.Append(CALLEROFFERINGID);
                sb.Append("=");
                sb.Append(offeringId);
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "addCustomParams", "Adding Offering Id", trackerId, String.Format("{0} : {1}", CALLEROFFERINGID, offeringId));
            }

            if (!identifierAdded)
            {
                identifierFirst = getValueFromDCE(DCEOIIMFASection, IUXIDENTIFIERFIRST, QBDTIUXIDENTIFIERFIRST);                
                sb.Append("&");
                sb.Append(IUXIDENTIFIERFIRST);
                sb.Append("=");
                sb.Append(identifierFirst);
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "addCustomParams", "Adding Identifier First", trackerId, String.Format("{0} : {1}", IUXIDENTIFIERFIRST, identifierFirst));
            }

            // When dropPolicy is set, or when collecting with the flag off, no policy param
            // appears at all.
            if (!policyAdded)
            {
                if (canAddPolicy(collectPhoneDuringStepUp, dropPolicy))
                {
                    policy = getValueFromDCE(DCEOIIMFASection, QBDTIUXDEFAULTPOLICYNAME, QBDTIUXDEFAULTPOLICYVALUE);
                    sb.Append("&");
                    sb.Append(QBDTIUXDEFAULTPOLICYNAME);
                    sb.Append("=");
                    sb.Append(policy);
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "addCustomParams", "Adding Policy", trackerId, String.Format("{0} : {1}", QBDTIUXDEFAULTPOLICYNAME, policy));
                }
            }
        }

        /// <summary>
        /// Builds the step-up URL plus custom params, then "&amp;redirect_url=" and the raw thunk
        /// URL, then the encoded redirect block. For example, pid "7" and csd true, with no auth
        /// id, a CBT ticket, no drop and a thunk that has a query, give "&amp;PID=7&amp;csd=1",
        /// which is encoded as "%26PID%3d7%26csd%3d1".
        /// </summary>
        private static String formURL(String thunkURL, String urlForRedirection, String configJSON, String pid, Boolean csd, Boolean collectPhoneDuringStepUp, string trackerId, Boolean dropPolicy)
        {
            //This block forms the part of URL that goes as param to password collection URL to contine through challenge flow in the event password not dropped, otherwise, goes away
            StringBuilder redirectURLParams = new StringBuilder();
            StringBuilder sb = new StringBuilder();
   
            // Custom params start with "&", so they continue whatever query the base URL already
            // holds.
            sb.Append(OIIMFAURL);

            addCustomParams(configJSON, collectPhoneDuringStepUp, dropPolicy,ref sb, trackerId);

            sb.Append("&redirect_url=");
            // The thunk URL goes in unencoded; only the block after it is encoded.
            sb.Append(thunkURL);

            //if redirect URL has params, use "&" for appending more params on top of existing. else use "?"
            UriBuilder uriBuilder = new UriBuilder(thunkURL);
            // UriBuilder.Query includes the leading "?", so a length above 1 means the thunk
            // already has params and the block must start with "&". UriBuilder throws on a null or
            // unparsable thunkURL, and nothing here catches that.
            if (uriBuilder.Query != null && uriBuilder.Query.Length > 1)
            {
                redirectURLParams.Append("&");
            }
            else
            {
                redirectURLParams.Append("?");
            }

            redirectURLParams.Append("PID=");
            redirectURLParams.Append(pid);

            if (csd)
            {
                redirectURLParams.Append("&csd=1");
            }
            else
            {
                redirectURLParams.Append("&csd=0");
            }

            string userId = string.Empty;

            // userId is added only when the proxy reports an auth id.
            if(QBProxy.getAuthId(ref userId))
            {
                redirectURLParams.Append("&userId=");
                redirectURLParams.Append(userId);      
            }

            // stType=OT is added only for a revocable ticket; a CBT ticket adds nothing.
            if(_isTicketOfRevocableType)
            {
                redirectURLParams.Append("&stType=");
                redirectURLParams.Append(OTTicketType);
            }

            // ICO=1 is added only when the policy is dropped; the whole block is then URL-encoded
            // in one piece.
            if (dropPolicy)
            {
                redirectURLParams.Append("&ICO=1");
            }
            
            //Append redirect URL as params but encoded
            sb.Append(HttpUtility.UrlEncode(redirectURLParams.ToString()));

            return sb.ToString();
        }

        /// <summary>
        /// Forms the full OIIMFA Url, thunking through the configured thunk URL unless the redirection URL is to be used as thunk.
        /// Acceptable parameters from the config are used first, else the configured defaults.
        /// </summary>
        /// <param name="urlForRedirection"></param>
        /// <param name="configJSON"></param>
        /// <param name="useRedirectionAsThunk"></param>
        /// <returns></returns>
        public static String getFullyConfiguredURL(String urlForRedirection, String configJSON, Boolean useRedirectionAsThunk, String pid, Boolean csd, Boolean collectPhoneDuringStepUp, string trackerId, Boolean dropPolicy=false)
        {
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "Step Up - getFullyConfiguredURL", "Entering function. Thunking Required = ", trackerId, useRedirectionAsThunk.ToString());

            // With useRedirectionAsThunk, the caller's URL becomes the thunk and receives the
            // encoded block. Otherwise the configured thunk URL does.
            if (!useRedirectionAsThunk)
            {
                return formURL(OIIMFAThunkURL, urlForRedirection, configJSON, pid, csd, collectPhoneDuringStepUp, trackerId, dropPolicy);
            }
            else
            {
                return formURL(urlForRedirection, null, configJSON, pid, csd, collectPhoneDuringStepUp, trackerId, dropPolicy);
            }
           
        }

        /// <summary>
        /// Returns "&amp;iux_policies=&lt;value&gt;" from the store or the default, without the
        /// canAddPolicy check that addCustomParams applies.
        /// </summary>
        public static String getPolicySnippet()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("&");
            sb.Append(QBDTIUXDEFAULTPOLICYNAME);
            sb.Append("=");
            sb.Append(getValueFromDCE(DCEOIIMFASection, QBDTIUXDEFAULTPOLICYNAME, QBDTIUXDEFAULTPOLICYVALUE));
            return sb.ToString();
        }
    }
}

/*
 * Registers two AppShellJSObject entries for FTUDashboardPlugin: QBPreference, which adds nothing
 * to its base, and QBDTFTUDashboard, whose methods forward calls to FeaturesBridgeInvocation or to
 * one ProxyToQb per instance. The main path reads the dashboard configuration JSON, evaluates each
 * section's and card's rule expression with EvaluateAceExpression, writes the results back into
 * the JSON tree and returns it as text. Survey reads and writes are wrapped in delegates and run
 * synchronously on the dispatcher of the browser control looked up by its instance id. Most
 * methods catch exceptions, trace them and return a fallback value; the simple getters let
 * exceptions pass through.
 */
namespace QuickBooks.AppShell.Plugins.FTU
{
    using System;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;
    using ManagedCommon.Utils.Tracing;
    using System.Windows.Controls;
    using System.Runtime.InteropServices;
    using Browser;
    using ManagedCommon.Utils;

    /// <summary>
    /// Registered under the name QBPreference for this plugin; it declares no members, so only what
    /// the base class provides is exposed.
    /// </summary>
    [AppShellJSObject("QBPreference", PluginId = "FTUDashboardPlugin")]
    class QBPreference : QBBizObjects.BizInterOps.Payments.QBPreference
    {
    }

    /// <summary>
    /// The public methods are thin wrappers that trace failures and return fallback values such as
    /// "", "{}", false or 0 instead of throwing.
    /// </summary>
    [AppShellJSObject("QBDTFTUDashboard", PluginId = "FTUDashboardPlugin")]
    public class QBDTFTUDashboard
    {
        /// <summary>
        /// These delegate shapes match FeaturesBridgeInvocation.GetSurveyDataFromId and
        /// PushSurveyData, so those bridge calls can be handed to a dispatcher.
        /// </summary>
        private delegate string GetPreferenceSurveyResponse(string surveyId);
        private delegate int SetPreferenceSurveyResponse(string surveyId, string surveyData);
        private ProxyToQb proxyToQb = new ProxyToQb();

        /// <summary>
        /// This method will dispatch is call to UI thread for performing the QBT Pref to be set.
        /// </summary>
        /// <param name="setPrefStateDispatcherMethod">Method to dispatch call on</param>
        /// <param name="surveyId">Input for setting</param>
        /// <param name="surveyData">Input for setting</param>
        /// <returns>Response for setting, 0 if it failed</returns>
        private int SetPrefStateDispatcher(String browserInstanceId, SetPreferenceSurveyResponse setPrefStateDispatcherMethod,
            string surveyId, string surveyData)
        {
            // Stays 0 when no browser control matches the id, and callers read 0 as failure.
            int status = 0;
            TraceMessage.Info("FTUDashboard: Start SetPrefStateDispatcher");

            try
            {
                var browserControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (browserControl != null)
                {
                    // Dispatcher.Invoke blocks until the delegate has run on the control's UI
                    // thread, so status holds the delegate's result by the time it is returned.
                    browserControl.Dispatcher.Invoke(new Action(() =>
                    {
                        status = setPrefStateDispatcherMethod(surveyId, surveyData);
                    }));
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup or the dispatched call ends as 0, the same value
                // as a failed push.
                TraceMessage.Error("QBDTFTUDashboard::SetPrefStateDispatcher: some problem occured :" + e.Message);
                status = 0;
            }

            TraceMessage.Info("FTUDashboard: End SetPrefStateDispatcher");
            return status;
        }

        /// <summary>
        /// This method will dispatch is call to UI thread for performing the QBT Pref to be read.
        /// </summary>
        /// <param name="getPrefStateDispatcherMethod">Method to dispatch call on</param>
        /// <param name="surveyId">Input for reading</param>
        /// <returns>Survey data, "{}" if it failed</returns>
        private string GetPrefStateDispatcher(String browserInstanceId, GetPreferenceSurveyResponse getPrefStateDispatcherMethod, string surveyId)
        {
            TraceMessage.Info("FTUDashboard: Start GetPrefStateDispatcher");
            // Returned unchanged when the control is missing or the call throws, so callers get
            // empty-object JSON rather than null in those cases.
            string surveyData = "{}";
            try
            {
                var browserControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (browserControl != null)
                {
                    // Runs the bridge read synchronously on the control's UI thread; the lambda
                    // writes into the captured local that is returned below.
                    browserControl.Dispatcher.Invoke(new Action(() =>
                    {
                        surveyData = getPrefStateDispatcherMethod(surveyId);
                    }));
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("QBDTFTUDashboard::GetPrefStateDispatcher: some problem occured :" + e.Message);
            }
            TraceMessage.Info("FTUDashboard: End GetPrefStateDispatcher");
            return surveyData;
        }

        public string getEvaluatedDashboardConfiguration()
        {
            TraceMessage.Info("FTUDashboard: Start read FTUDashboard configuration");
            // An empty string here, from a bridge failure, makes JObject.Parse throw and the
            // method return String.Empty.
            string json = getDashboardConfiguration();
            TraceMessage.Info("FTUDashboard: End read FTUDashboard configuration");

            try
            {
                string ruleKey = "rule";
                string activateKey = "activate";
                TraceMessage.Info("FTUDashboard: Start FTUDashboard configuration rule evaluation");
                // Parsing into a mutable JObject lets EvaluateAndUpdateRuleCriteria overwrite each
                // rule string in place before the tree is serialized again.
                JObject response = JObject.Parse(json);
                // A missing sections key gives null, and the configuration is returned
                // re-serialized without any evaluation; a sections value that is not an array
                // throws on the cast.
                JArray sections = (JArray)response["sections"];

                if (sections != null)
                {
                    foreach (JToken section in sections)
                    {
                        var sectionRuleValue = (JValue)section[ruleKey];
                        // Cards are evaluated only inside sections whose rule evaluates true. A
                        // section with no rule key skips its cards entirely, and a section whose
                        // rule is false has its own rule rewritten to "false" while its cards keep
                        // their original rule and activate expressions.
                        if ((sectionRuleValue != null) && EvaluateAndUpdateRuleCriteria(sectionRuleValue, ruleKey))
                        {
                            JArray cards = (JArray)section["cards"];
                            if (cards != null)
                            {
                                foreach (JToken card in cards)
                                {
                                    var cardRuleValue = (JValue)card[ruleKey];
                                    if (cardRuleValue != null)
                                    {
                                        // The card's rule result does not gate the activate
                                        // evaluation below, so both fields are replaced when
                                        // present; e.g. a card with rule "A" and activate "" under
                                        // a true section, with A true, becomes rule "true" and
                                        // activate "false".
                                        EvaluateAndUpdateRuleCriteria(cardRuleValue, ruleKey);
                                    }
                                    var cardActivateRuleValue = (JValue)card[activateKey];
                                    if (cardActivateRuleValue != null)
                                    {
                                        EvaluateAndUpdateRuleCriteria(cardActivateRuleValue, activateKey);
                                    }
                                }
                            }
                        }
                    }
                }
                // Serializing the whole tree returns every key that was read, with the evaluated
                // rule and activate values replaced by "true" or "false" strings.
                string JSONResponse = JsonConvert.SerializeObject(response);
                TraceMessage.Info("FTUDashboard: End FTUDashboard configuration rule evaluation");
                return JSONResponse;
            }
            catch (Exception e)
            {
                TraceMessage.Error("QBDTFTUDashboard::getEvaluatedDashboardConfiguration: some problem occured :" + e.Message);
            }
            // Reached only through the catch, for example on invalid JSON or a non-value token
            // under rule, so the caller receives an empty string rather than JSON.
            return String.Empty;
        }

        public string getDashboardConfiguration()
        {
            String dashboardConfigResponse = "";
            try
            {
                // Raw configuration text from the native bridge; on failure the empty default is
                // returned.
                dashboardConfigResponse = FeaturesBridgeInvocation.GetFeatureDiscoveryDashboardConfig();
            }
            catch (Exception e)
            {
                TraceMessage.Error("QBDTFTUDashboard::getDashboardConfiguration: some problem occured :" + e.Message);
            }

            return dashboardConfigResponse;
        }

        public string getQBVersionYear()
        {
            return FeaturesBridgeInvocation.GetQBVersionYear();
        }

        public bool getSurveyVisibility(string surveyId)
        {
            int surveyVisibilityResponse = 0;

            try
            {
                surveyVisibilityResponse = FeaturesBridgeInvocation.GetSurveyVisibility(surveyId);
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("QBDTFTUDashboard:getSurveyVisibility Exception occurred, surveyId={0} trace={1}", surveyId, e.ToString()));
            }
            // Any nonzero bridge result means visible; an exception leaves the value at 0 and
            // yields false.
            return surveyVisibilityResponse != 0;
        }

        public string getLicenseNumber()
        {
            return proxyToQb.GetLicenseNumber();
        }

        public int getQBMajorVersion()
        {
            return proxyToQb.GetQBMajorVersion();
        }

        public string getMinorVersion()
        {
            return proxyToQb.GetReleaseString();
        }

        public string getPaymentAuthId()
        {
            return proxyToQb.GetPaymentAuthId();
        }

        public string getRealmId()
        {
            return FeaturesBridgeInvocation.GetRealmId();
        }

        public bool evaluateRule(String rule)
        {
            // Evaluates the expression with no catch, unlike the per-card evaluation, so an
            // exception propagates out of this method.
            return proxyToQb.EvaluateAceExpression(rule);
        }

        public string getCompanyFileGuid()
        {
            string companyFileGuid = string.Empty;
            try
            {
                IntPtr tempCompanyFileGuid = IntPtr.Zero;
                // The bridge fills the pointer with a native ANSI string; IntPtr.Zero means
                // nothing was returned and the empty default is kept.
                FeaturesBridgeInvocation.GetCompanyGuid(ref tempCompanyFileGuid);
                if (tempCompanyFileGuid != IntPtr.Zero)
                {
                    companyFileGuid = Marshal.PtrToStringAnsi(tempCompanyFileGuid);
                    // The string is copied into managed memory first and only then released
                    // through the bridge, so the pointer must not be used after this call.
                    FeaturesBridgeInvocation.DeleteString(tempCompanyFileGuid);
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("QBDTFTUDashboard: Get Company GUID failed. Error:" + e.ToString());
            }
            return companyFileGuid;
        }

        public string getSurveyData(String browserInstanceId, string surveyId)
        {
            string surveyData = "{}";

            try
            {
                // The bridge read is wrapped in a delegate so it runs on the browser control's UI
                // thread rather than on the calling thread.
                surveyData = GetPrefStateDispatcher(browserInstanceId, new GetPreferenceSurveyResponse(FeaturesBridgeInvocation.GetSurveyDataFromId), surveyId);
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("QBDTFTUDashboard:getSurveyData Exception occurred, surveyId={0} trace={1}", surveyId, e.ToString()));
            }

            return surveyData;
        }

        public string getAceVariableValue(String aceVariable)
        {
            string aceVariableValue = "";
            try
            {
                aceVariableValue = proxyToQb.GetACEVariableValue(aceVariable);
            }
            catch ( Exception e)
            {
                TraceMessage.Error(String.Format("QBDTFTUDashboard:getAceVariableValue Exception occurred for Ace Variable = {0} trace={1}", aceVariable, e.ToString()));
            }
            return aceVariableValue;
        }

        public bool pushSurveyData(String browserInstanceId, string surveyId, string surveyData)
        {
            int saveStatus = 0;

            try
            {
                // A nonzero status from the dispatched push means success; the dispatcher already
                // turns a missing control or an exception into 0.
                saveStatus = SetPrefStateDispatcher(browserInstanceId, new SetPreferenceSurveyResponse(FeaturesBridgeInvocation.PushSurveyData),
                                                                surveyId, surveyData);
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("QBDTFTUDashboard:pushSurveyData Exception occurred, surveyDetails={0} trace={1}", surveyData, e.ToString()));
                return false;
            }
            return saveStatus != 0;
        }

        public bool executeQBCommand(string qbcommand)
        {
            bool status = false;

            try
            {
                // Passes true as the second argument and returns ProcessQBCommand's result; on an
                // exception status is still false.
                status = proxyToQb.ProcessQBCommand(qbcommand, true);
                return status;
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("QBDTFTUDashboard:ExecuteQBCommand Exception occurred, qbcommand={0} trace={1}", qbcommand, e.ToString()));
                return status;
            }
        }

        public string fetchGuidedWalkthroughName(string walkthroughRuleString)
        {
            string walkthroughName = "";
            try
            {
                walkthroughName = FeaturesBridgeInvocation.GetDiscoveryWalkthroughName(walkthroughRuleString);
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("QBDTFTUDashboard:fetchGuidedWalkthroughName Exception occurred, walkthroughRuleString={0} trace={1}", walkthroughRuleString, e.ToString()));
            }

            return walkthroughName;
        }

        public void markWalkthroughSeen(string walkthroughName)
        {
            try
            {
                // The method returns nothing, so a failed call is visible only in the trace log.
                FeaturesBridgeInvocation.MarkGuidedWalkthroughSeen(walkthroughName);
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("QBDTFTUDashboard:markWalkthroughSeen Exception occurred, walkthroughName={0} trace={1}", walkthroughName, e.ToString()));
            }
        }

        private bool EvaluateAndUpdateRuleCriteria(JValue valueToEvaluate, String key)
        {
            // The token's value is converted with ToString, so a non-string JSON value such as a
            // number is evaluated as its text; null or empty text skips evaluation and counts as
            // false.
            String aceRule = valueToEvaluate.Value?.ToString();
            bool evaluateRuleCriteria = false;
            if (!String.IsNullOrEmpty(aceRule))
            {
                try
                {
                    evaluateRuleCriteria = proxyToQb.EvaluateAceExpression(aceRule);
                }
                catch (Exception e)
                {
                    TraceMessage.Error("QBDTFTUDashboard::EvaluateAndUpdateRuleCriteria: some problem occured in rule evaluation :" + e.Message);
                }
            }
            // bool.ToString gives "True" or "False", lowered here, so the token becomes the JSON
            // string "true" or "false" rather than a JSON boolean.
            valueToEvaluate.Value = evaluateRuleCriteria.ToString().ToLower();
            return evaluateRuleCriteria;
        }
    }
}

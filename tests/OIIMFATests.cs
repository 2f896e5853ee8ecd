using System;
using AppShellHost;
using StandIns;
using Xunit;

namespace Tests
{
    public class OIIMFATests
    {
        private const string User = "[FeaturesBridge]\nGetRealmId=9130354321\nGetIAMUserId=jane.doe@example.com\ngetAuthId=U1\nisStepUpEnabled=1\n" +
            "getRegisteredPhoneCount=1\nsetMFAComplete=1\n[HydrationV2]\nURL=https://hydrate.test/v2\n";
        private const string Policy = "&iux_policies=COMPLETE_RECOVERY_PHONE_CHALLENGE";

        // the step-up URL that a hydration service was given
        private static string Target(string hydrated)
        {
            return Uri.UnescapeDataString(hydrated.Substring(hydrated.IndexOf("url=", StringComparison.Ordinal) + 4));
        }

        [Fact]
        public void OIIMFAPluginWindowComesFromContextDceAndDefaults()
        {
            StandInSettings.Write("[DCE:StepUp]\nOIIMFAPlugin={\"PreMFAHeight\":\"640\",\"MFAWidth\":\"520\",\"MinHeight\":\"420\"}\n");
            PluginWindow window = PluginWindow.Open("OIIMFAPlugin", "{\"PreMFAURL\":\"https://pre.test/check\",\"MFAURL\":\"https://mfa.test/step\"," +
                "\"MFAPluginTitle\":\"Verify your phone\",\"CustomPluginContext\":\"{\\\"WindowType\\\":\\\"MDI\\\",\\\"PreMFAWidth\\\":\\\"900\\\"}\"}");
            Assert.Equal("https://pre.test/check", window.Settings["Url"]);
            Assert.Equal("MDI", window.Settings["WindowType"]);
            Assert.Equal("900", window.Settings["Width"]);
            Assert.Equal("640", window.Settings["Height"]);
            Assert.Equal("420", window.Settings["MinHeight"]);
            Assert.Equal("350", window.Settings["MinWidth"]);
            Assert.Equal("Verify your phone", window.Settings["WindowTitle"]);
            Assert.Equal("https://mfa.test/step", window.Call("data", "getUrlAfterPreMFACheck"));

            window = PluginWindow.Open("OIIMFAPlugin", "{\"MFAURL\":\"https://mfa.test/step\"}");
            Assert.Equal("https://mfa.test/step", window.Settings["Url"]);
            Assert.Equal("MODAL", window.Settings["WindowType"]);
            Assert.Equal("520", window.Settings["Width"]);
            Assert.Equal("700", window.Settings["Height"]);
            Assert.Equal("Phone Verification", window.Settings["WindowTitle"]);
            Assert.Null(window.Call("data", "getUrlAfterPreMFACheck"));

            StandInSettings.Write("[FeaturesBridge]\nGetRealmId=9130354321\n");
            Assert.Equal("https://downloads.example/rfa/RFAPreROA.html", PluginWindow.Open("OIIMFAPlugin").Settings["RFAPreRoaUrl"]);
        }

        [Fact]
        public void RedirectPluginDropsThePolicyForCollectionOnlyWhenAPhoneIsRegistered()
        {
            string mfaUrl = "https://mfa.test/index.html?iux_sso_mfa=true" + Policy + "&redirect_url=https://app.test/done%3fPID%3dOIIMFAAndRedirectPlugin%26csd%3d0";
            string context = "{\"PreMFAURL\":\"https://pre.test/check\",\"MFAURL\":\"" + mfaUrl + "\"}";
            StandInSettings.Write(User);
            PluginWindow window = PluginWindow.Open("OIIMFAAndRedirectPlugin", context);
            Assert.Equal("MDI", window.Settings["WindowType"]);
            Assert.Equal("https://mfa.test/index.html?iux_sso_mfa=true&redirect_url=https://app.test/done%3fPID%3dOIIMFAAndRedirectPlugin%26ICO%3d1%26csd%3d0",
                window.Call("data", "getUrlAfterPreMFACheck"));

            StandInSettings.Write(User.Replace("getRegisteredPhoneCount=1", "getRegisteredPhoneCount=0"));
            Assert.Equal(mfaUrl, PluginWindow.Open("OIIMFAAndRedirectPlugin", context).Call("data", "getUrlAfterPreMFACheck"));

            StandInSettings.Write(User);
            window = PluginWindow.Open("OIIMFAAndRedirectPlugin", context.Replace("}", ",\"CustomPluginContext\":\"{\\\"ICO\\\":\\\"0\\\"}\"}"));
            Assert.Equal(mfaUrl, window.Call("data", "getUrlAfterPreMFACheck"));
        }

        [Fact]
        public void OnDemandPluginTakesAuthFromContextAndSendsHydrationToOtherBrowsers()
        {
            StandInSettings.Write(User + "[QBBrowser]\ndoQBDTODHydration=1\n[Hydration]\nIAMOAuth2URL=https://iam.test/hydrate\n");
            PluginWindow.Open("OIIMFAAndRedirectPlugin", "{\"PreMFAURL\":\"https://pre.test/a\",\"MFAURL\":\"https://mfa.test/other\"}");
            PluginWindow window = PluginWindow.Open("OnDemandOTPPlugin", "{\"PreMFAURL\":\"https://pre.test/b\",\"MFAURL\":\"https://mfa.test/own\"," +
                "\"CustomPluginContext\":\"{\\\"AUTHREQD\\\":\\\"0\\\",\\\"ICO\\\":\\\"0\\\"}\"}");
            Assert.Equal("None", window.Settings["Auth"]);
            Assert.Equal("https://mfa.test/own", window.Call("data", "getUrlAfterPreMFACheck"));
            Assert.Equal("QBDT_OII", PluginWindow.Open("OnDemandOTPPlugin", "{\"MFAURL\":\"https://mfa.test/own\"}").Settings["Auth"]);

            Assert.Equal(true, window.Call("hydrator", "performHydration", "b7", "{\"a\":1}"));
            window.Call("hydrator", "performV1Hydration", "b7", "");
            window.Call("hydrator", "performODHydrationForAll");
            window.Call("hydrator", "performLoginAndHydration", "b7", "{\"login\":1}");
            Assert.Contains("QBBrowser: doQBDTODHydration ON_DEMAND b7 -> b7 {\"a\":1}", StandIn.Records);
            Assert.Contains("QBBrowser: doQBDTODHydration QBDT_OID_V1_HYDRATION b7 -> b7 {\"targetHydratedURL\":\"https://iam.test/hydrate?url=" +
                "https%3A%2F%2Fcamps-qal.api.example%2FOIIMFA%2Fstepupframe.html\",\"targetHydratorType\":\"QBDT_OII_FULL\"}", StandIn.Records);
            Assert.Contains("QBBrowser: doQBDTODHydration ON_DEMAND_BASIC - -> all {\"senderOIIUserName\":\"jane.doe@example.com\"}", StandIn.Records);
            Assert.Contains("QBBrowser: doQBDTODHydration PLUGIN_MESSAGE b7 -> all {\"login\":1}", StandIn.Records);
        }

        [Fact]
        public void StepUpBuildsHydratesTellsQuickBooksAndRevokes()
        {
            StandInSettings.Write(User + "[DCE:StepUp]\nStepUpURL=https://accounts.test/index.html?iux_sso_mfa=true\n");
            PluginWindow window = PluginWindow.Open("OIIMFAPlugin");

            string hydrated = (string)window.Call("data", "getHydratedMFAURLWithRedirection", "https://app.test/done", "https://app.test/failed");
            Assert.StartsWith("https://hydrate.test/v2?userId=jane.doe%40example.com&realmId=9130354321&url=", hydrated);
            Assert.Equal("https://accounts.test/index.html?iux_sso_mfa=true&offering_id=YOUR_OFFERING_ID&iux_identifier_first=true" + Policy +
                "&redirect_url=https://app.test/done%3fPID%3dOIIMFAPluginBusinessLogic%26csd%3d1%26userId%3dU1", Target(hydrated));

            Assert.Equal("https://app.test/done", window.Call("data", "setMFAStatus", "true", "U1", "T-41", "https://app.test/x", "https://app.test/y", "", "0"));
            Assert.Contains("IUSHelper: RefreshWebSessionSync jane.doe@example.com payments", StandIn.Records);
            Assert.Contains("QBBrowser: doQBDTODHydrationAsync REFRESH_MDI - -> all ", StandIn.Records);
            Assert.Contains(StandIn.Records, r => r.StartsWith("FeaturesBridge: setMFAComplete complete U1 T-41 csd=1 flow=1 revocable=0"));

            StandInSettings.Write(User + "[FeaturesBridge]\nisTicketSteppedUpForUser.T-41=1\nrevokeTicketForUser=1\n");
            Assert.Equal(true, window.Call("data", "isSteppedUpAlready", "T-41"));
            Assert.Equal(true, window.Call("data", "revokeElevatedTicket", "T-41"));
            Assert.Contains("FeaturesBridge: revokeTicketForUser U1 T-41", StandIn.Records);
            StandInSettings.Write(User + "[FeaturesBridge]\nrevokeTicketForUser=1\n");
            Assert.Equal(false, window.Call("data", "isSteppedUpAlready", "T-41"));
            Assert.Equal(false, window.Call("data", "revokeElevatedTicket", "T-41"));
            Assert.DoesNotContain(StandIn.Records, r => r.Contains("revokeTicketForUser"));
        }

        [Fact]
        public void StepUpUrlTakesAcceptableConfigParamsAndThunksThroughTheConfiguredPage()
        {
            StandInSettings.Write(User.Replace("getRegisteredPhoneCount=1", "").Replace("URL=https://hydrate.test/v2", "") +
                "[DCE:StepUp]\nStepUpURL=https://accounts.test/i?m=1\nAddPolicyDuringCollection=0\nSTicketType=OT\n[IUSHelper]\nHydrationURL=https://ius.test/h\n");
            PluginWindow window = PluginWindow.Open("OnDemandOTPPlugin", "{\"MFAURL\":\"https://mfa.test/own\"}");

            string hydrated = (string)window.Call("data", "getHydratedMFAURLWithRedirectionExt", "https://app.test/done", "https://app.test/failed",
                "{\"offering_id\":\"Payroll\",\"iux_policies\":\"OTHER\",\"color\":\"red\"}");
            Assert.StartsWith("https://ius.test/h?", hydrated);
            Assert.Equal("https://accounts.test/i?m=1&offering_id=Payroll&iux_identifier_first=true&redirect_url=" +
                "https://downloads.stepup.example/OIIMFA/passresultsandredirectv1.html?evalcrit=Policy%26PID%3dOTPLoadPLuginDoStepUpAndRedirectBusinessLogic%26csd%3d0%26userId%3dU1%26stType%3dOT",
                Target(hydrated));
        }

        [Fact]
        public void FailuresGiveTheFailureUrlWithTheirErrorCode()
        {
            StandInSettings.Write(User.Replace("isStepUpEnabled=1", "isStepUpEnabled=0"));
            PluginWindow window = PluginWindow.Open("OIIMFAPlugin");
            Assert.Equal("https://app.test/failed?a=1&errorCode=3", window.Call("data", "getHydratedMFAURLWithRedirection", "https://app.test/done", "https://app.test/failed?a=1"));
            Assert.Equal("https://app.test/failed?errorCode=3", window.Call("data", "setMFAStatus", "true", "U1", "T-1", "https://app.test/done", "https://app.test/failed", "", "0"));

            StandInSettings.Write(User.Replace("isStepUpEnabled=1", "isStepUpEnabled=1\nisStepUpAllowedForLoggedInOIIUser=2"));
            window = PluginWindow.Open("OIIMFAPlugin");
            Assert.Equal("https://app.test/failed?errorCode=2", window.Call("data", "getHydratedMFAURLWithRedirection", "https://app.test/done", "https://app.test/failed"));

            StandInSettings.Write(User.Replace("URL=https://hydrate.test/v2", ""));
            window = PluginWindow.Open("OIIMFAPlugin");
            Assert.Equal("https://downloads.stepup.example/OIIMFA/PhoneValidationIntermittentError.html?errorCode=7",
                window.Call("data", "getHydratedMFAURLWithRedirection", "https://app.test/done", ""));

            StandInSettings.Write(User.Replace("setMFAComplete=1", ""));
            window = PluginWindow.Open("OIIMFAPlugin");
            Assert.Equal("https://app.test/failed?errorCode=5", window.Call("data", "setMFAStatus", "true", "U1", "T-2", "https://app.test/done", "https://app.test/failed", "", "0"));
            Assert.Equal("https://app.test/failed?errorCode=6", window.Call("data", "setMFAStatus", "false", "U1", "T-2", "https://app.test/done", "https://app.test/failed", "", "0"));
            Assert.Equal("https://app.test/failed?errorCode=11", window.Call("data", "setMFAStatus", "false", "U1", "T-2", "https://app.test/done", "https://app.test/failed", "", "11"));
        }

        [Fact]
        public void PhoneStatusIsNoneUnverifiedOrVerified()
        {
            StandInSettings.Write("[FeaturesBridge]\ngetRegisteredPhoneCount=0\n");
            PluginWindow window = PluginWindow.Open("OIIMFAPlugin");
            Assert.Equal(0, window.Call("data", "getPhoneStatus"));
            StandInSettings.Write("[FeaturesBridge]\ngetRegisteredPhoneCount=2\nHasUnverifiedPhones=1\n");
            Assert.Equal(1, window.Call("data", "getPhoneStatus"));
            StandInSettings.Write("[FeaturesBridge]\ngetRegisteredPhoneCount=2\n");
            Assert.Equal(2, window.Call("data", "getPhoneStatus"));
            Assert.Equal(2, window.Call("data", "getRegisteredPhoneCount"));
        }

        [Fact]
        public void PayrollHelperAnswersFromTheUserAndCompany()
        {
            const string Realm = "[FeaturesBridge]\nGetRealmId=9130354321\nGetIAMUserId=jane.doe@example.com\nIsUserMasterAdminOfRealm=9130354321\n" +
                "getRealmUserCountInRoles.usersScanned=3\n[ProxyToQb]\nCompanyName=Rock Castle Construction\nIsAdminUser=1\n";
            StandInSettings.Write(Realm);
            PluginWindow window = PluginWindow.Open("OnDemandOTPPlugin");
            Assert.Equal("j*n*.*o*@example.com", window.Call("payrollOIIMFAHelper", "getMaskedEMail"));
            Assert.Equal("Rock Castle Construction", window.Call("payrollOIIMFAHelper", "getCompanyName"));
            Assert.Equal(true, window.Call("payrollOIIMFAHelper", "getIsAdminUser"));
            Assert.Equal(true, window.Call("payrollOIIMFAHelper", "isMMAUser"));
            Assert.Equal(false, window.Call("payrollOIIMFAHelper", "getIsUserMMaOrCAa"));
            Assert.Equal(true, window.Call("payrollOIIMFAHelper", "canInvitePayrollManagers", "PayrollManager", "true", "false"));

            Assert.Equal(false, window.Call("payrollOIIMFAHelper", "canInvitePayrollManagers", "PayrollManager", "false", "false"));
            Assert.Equal(false, window.Call("payrollOIIMFAHelper", "canInvitePayrollManagers", "", "true", "false"));
            StandInSettings.Write(Realm + "[FeaturesBridge]\ngetRealmUserCountInRoles.PayrollManager=1\n");
            Assert.Equal(false, window.Call("payrollOIIMFAHelper", "canInvitePayrollManagers", "PayrollManager", "true", "false"));
            StandInSettings.Write(Realm.Replace("usersScanned=3", "usersScanned=1"));
            Assert.Equal(false, window.Call("payrollOIIMFAHelper", "canInvitePayrollManagers", "PayrollManager", "true", "false"));
            StandInSettings.Write(Realm.Replace("IsUserMasterAdminOfRealm=9130354321", ""));
            Assert.Equal(false, window.Call("payrollOIIMFAHelper", "canInvitePayrollManagers", "PayrollManager", "true", "false"));
        }
    }
}

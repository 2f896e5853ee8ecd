/*
 * Exposes host and company details to the CAMPS page as the CampsBizLogic script object, and lets
 * that page open more plugin windows or run host commands. Each getter forwards to one call on the
 * ProxyToQb held in a field, and turns any exception into a trace entry plus a fallback value: an
 * empty string, 0 or false. launchUrl builds a qbw:launch_appshell_plugin command that opens
 * CampsCefPlugin with a JSON context, and CampsCefPlugin reads its URL and AUTH back from that
 * context. runQBCommand passes any command string straight to the host. Both record the request
 * with TrackLoginSync before acting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using MultiEntity.Managed;

namespace QuickBooks.AppShell.Plugins.Camps
{
    [AppShellJSObject("CampsBizLogic", PluginId = "CampsCefPlugin")]
    public class CampsBizLogic
    {
        #region Camps properties
        /// <summary>
        /// A single proxy instance, created with this object, serves every call below.
        /// </summary>
        private ProxyToQb proxyToQb = new ProxyToQb();


        /// <summary>
        /// IUS provided API for checking launched via pluggin.
        /// </summary>
        public bool isCampsLaunchedViaPlugin()
        {
            // Returns a constant true and performs no check.
            return true;
        }

        /// <summary>
        /// Get EIN.
        /// </summary>
        public string getEIN()
        {
            try
            {
                return proxyToQb.GetEIN();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving EIN " + exp.ToString());
            }
            // An empty EIN and a failed lookup both return an empty string, so callers cannot tell
            // them apart. The same holds for the other string getters.
            return "";
        }

        /// <summary>
        /// Get License key.
        /// </summary>        
        public string getLicenseKey()
        {
            try
            {
                return proxyToQb.GetLicenseNumber();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving LicenseKey " + exp.ToString());
            }
            return "";
        }

        /// <summary>
        /// Get QB major version.
        /// </summary>   
        public string getQBMajorNumber()
        {
            try
            {
                return proxyToQb.GetMajorVersion();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving QBMajorNumber " + exp.ToString());
            }

            return "";
        }

        /// <summary>
        /// Get QB minor version.
        /// </summary>        
        public string getQBMinorNumber()
        {
            try
            {
                return proxyToQb.GetMinorVersion();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving QBMinorNumber " + exp.ToString());
            }

            return "";
        }

        /// <summary>
        /// Get QB flavor(PAC,LAN,LAWM,Enterprise,Accountant,Simplestart).
        /// </summary>        
        public string getQBFlavor()
        {
            try
            {
                // The value is whatever SKU string the host reports. It is returned as-is, and an
                // empty string means the lookup failed.
                return proxyToQb.GetActiveSku();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving QBFlavor " + exp.ToString());
            }
            return "";
        }

        /// <summary>
        /// Get Country.
        /// </summary>        
        public string getCountry()
        {
            try
            {
                return proxyToQb.GetCountry();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving Country " + exp.ToString());
            }
            return "";
        }

        /// <summary>
        /// Get QB Release version.
        /// </summary>        
        public int getQBReleaseVer()
        {
            try
            {
                return proxyToQb.GetReleaseNumber();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving ReleaseVersion " + exp.ToString());
            }

            // 0 is returned on failure, so a release number of 0 is indistinguishable from an
            // error.
            return 0;
        }

        /// <summary>
        /// Get QB Release number.
        /// </summary>       
        public string getReleaseString()
        {
            try
            {
                return proxyToQb.GetReleaseString();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving ReleaseNumber " + exp.ToString());
            }
            return "";
        }

        /// <summary>
        /// Get Company name.
        /// </summary>        
        public string getCompanyName()
        {
            try
            {
                return proxyToQb.GetCompanyName();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving CompanyName " + exp.ToString());
            }
            return "";
        }

        /// <summary>
        /// Get IUS user id.
        /// </summary>        
        public string getIUSUserId()
        {
            try
            {
                return proxyToQb.GetIUSUserId();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving IUSUserId " + exp.ToString());
            }
            return "";
        }

        /// <summary>
        /// Get user industry.
        /// </summary>     
        public string getUserIndustry()
        {
            try
            {
                return proxyToQb.GetUserIndustry();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving UserIndustry " + exp.ToString());
            }
            return "";
        }

        /// <summary>
        /// Check Payroll subscribed.
        /// </summary>        
        public bool hasActivePayrollSubscription()
        {
            try
            {
                return proxyToQb.HasActivePayrollSubscription();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving PayrollSubscription " + exp.ToString());
            }
            // A failure returns false, which reads the same as having no active subscription.
            return false;

        }

        /// <summary>
        /// Get QB Build Num
        /// </summary>        
        public string getBuildNumber()
        {
            try
            {
                return proxyToQb.GetBuildNumber();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving BuildNumber " + exp.ToString());
            }
            return "";
        }

        /// <summary>
        /// Get QB buildno.
        /// </summary>        
        public string getQBBuildNo()
        {
            try
            {
                return proxyToQb.GetQBBuildNo();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving QBBuildNo " + exp.ToString());
            }
            return "";
        }

        /// <summary>
        /// Get UserAuthID.
        /// </summary>        
        public string getUserAuthID()
        {
            try
            {
                // Unlike the other getters, this one reads from QIMWrapper instead of going
                // through proxyToQb.
                return LeftNavigationPane.MyApplications.Model.QIMWrapper.GetUserAuthID();
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Exception in retrieving UserAuthID " + exp.ToString());
            }
            return "";
        }
        #endregion

        public bool launchUrl(string url, bool isHydrationRequired = false)
        {
            // The request is logged before validation, so empty and null URLs are recorded too.
            proxyToQb.TrackLoginSync("CAMPS::launchUrl Triggered for " + url);

            bool result = false;

            try
            {
                if (String.IsNullOrEmpty(url))
                {
                    // Throwing here sends null or empty input into the catch below, so the method
                    // returns false instead of propagating the error.
                    throw new Exception("Invalid Url recieved from CAMPS");
                }

                Dictionary<string, string> context = new Dictionary<string, string>();
                string encodedUrl = HttpUtility.UrlEncode(url);

                context.Add("URL", encodedUrl);
                
                if (isHydrationRequired)
                {
                    // With AUTH present, CampsCefPlugin's Auth getter returns QBDT_OII. Without
                    // the key, that getter falls back to its default.
                    context["AUTH"] = "QBDT_OII";
                }



                // For example, {URL, AUTH} serialises to {"URL":"https%3a...","AUTH":"QBDT_OII"},
                // and this text is appended to the command as plugincontext without further
                // encoding.
                string jsonContext = Newtonsoft.Json.JsonConvert.SerializeObject(context);
                string cmd = "qbw:launch_appshell_plugin?pluginid=CampsCefPlugin&plugincontext=" + jsonContext;
                // result is the host's answer. It stays false if any step above threw.
                result = proxyToQb.ProcessQBCommand(cmd, true);
            }
            catch (Exception exp)
            {
                TraceMessage.Error("Camps.CampsBizLogic Error: " + exp.ToString());
            }
            return result;
        }
        
        /// <summary>
        /// The command string is passed to the host without validation. Only exceptions are caught,
        /// and they make the method return false.
        /// </summary>
        public bool runQBCommand(string qbcmd)
        {
            proxyToQb.TrackLoginSync("CAMPS::runQBCommand Triggered for " + qbcmd);

            bool result = false;

            try
            {
                result = proxyToQb.ProcessQBCommand(qbcmd, true);
            }
            catch (Exception exp)
            {
                TraceMessage.Error("CampsBizLogic::RunQBCommand failed: " + exp.ToString());
            }
            return result;
        }
    }
}

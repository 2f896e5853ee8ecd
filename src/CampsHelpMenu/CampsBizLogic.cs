/*
 * Answers host lookups through getters that each call the shared proxy (or, for the user auth id,
 * a static wrapper) and turn any exception into a logged error and a fallback value: an empty
 * string, 0 or false. Callers therefore never see an exception, but they also cannot tell a
 * failure from a real empty value. launchUrl packs a target URL and an optional HYDRATION flag
 * into a JSON context and sends it as a command that opens CampsHelpMenuPlugin. That plugin later
 * reads the URL and HYDRATION keys back out of the same JSON. runQBCommand sends a caller-supplied
 * command string unchanged.
 */
using LeftNavigationPane.MyApplications.Model;
using ManagedCommon.QBEnvironment;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace QuickBooks.AppShell.Plugins.CampsHelpMenu
{
    [AppShellJSObject("CampsBizLogic", PluginId = "CampsHelpMenuPlugin")]
    
    public class CampsBizLogic
    {
        /// <summary>
        /// One proxy instance is created with the object, and every getter and both command methods
        /// share it for the object's lifetime.
        /// </summary>
        ProxyToQb proxyToQb = new ProxyToQb();

        /// <summary>
        /// Returns a constant; it does no lookup and has no failure path.
        /// </summary>
        public Boolean isCampsLaunchedViaPlugin()
        {
            return true;
        }

        /// <summary>
        /// Same pattern as the string getters below: the exception text is traced, and the method
        /// falls through to return string.Empty.
        /// </summary>
        public String getEIN()
        {
            try
            {
                return proxyToQb.GetEIN();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving EIN " + ex.ToString());
            }

            return string.Empty;
        }

        public String getLicenseKey()
        {
            try
            {
                return proxyToQb.GetLicenseNumber();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving LicenseKey " + ex.ToString());
            }

            return string.Empty;
        }

        public String getQBMajorNumber()
        {
            try
            {
                return proxyToQb.GetMajorVersion();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving QBMajorNumber " + ex.ToString());
            }

            return string.Empty;
        }

        public String getQBMinorNumber()
        {
            try
            {
                return proxyToQb.GetMinorVersion();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving QBMinorNumber " + ex.ToString());
            }

            return string.Empty;
        }

        public string getQBFlavor()
        {
            try
            {
                return proxyToQb.GetActiveSku();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving QBFlavor " + ex.ToString());
            }

            return string.Empty;
        }

        public String getCountry()
        {
            try
            {
                return proxyToQb.GetCountry();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving Country " + ex.ToString());
            }

            return string.Empty;
        }

        /// <summary>
        /// On failure this returns 0 rather than an empty string, so 0 doubles as the "unknown"
        /// release number.
        /// </summary>
        public int getQBReleaseVer()
        {
            try
            {
                return proxyToQb.GetReleaseNumber();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving ReleaseVersion " + ex.ToString());
            }

            return 0;
        }

        public string getReleaseString()
        {
            try
            {
                return proxyToQb.GetReleaseString();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving ReleaseNumber " + ex.ToString());
            }

            return string.Empty;
        }

        public String getCompanyName()
        {
            try
            {
                return proxyToQb.GetCompanyName();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving CompanyName " + ex.ToString());
            }

            return string.Empty;
        }

        public String getIUSUserId()
        {
            try
            {
                return proxyToQb.GetIUSUserId();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving IUSUserId " + ex.ToString());
            }

            return string.Empty;
        }

        public String getUserIndustry()
        {
            try
            {
                return proxyToQb.GetUserIndustry();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving UserIndustry " + ex.ToString());
            }

            return string.Empty;
        }
        /// <summary>
        /// A failed lookup returns false, so a failure reads the same as having no active
        /// subscription.
        /// </summary>
        public Boolean hasActivePayrollSubscription()
        {
            try
            {
                return proxyToQb.HasActivePayrollSubscription();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving PayrollSubscription " + ex.ToString());
            }

            return false;
        }

        public String getQBBuildNo()
        {
            try
            {
                return proxyToQb.GetQBBuildNo();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving QBBuildNo " + ex.ToString());
            }

            return string.Empty;
        }

        /// <summary>
        /// Unlike the other getters, this one uses the static QIMWrapper instead of the proxy.
        /// launchUrl and runQBCommand call it to put the user id into their tracking text.
        /// </summary>
        public string getUserAuthID()
        {
            try
            {
                return QIMWrapper.GetUserAuthID();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in retrieving UserAuthID " + ex.ToString());
            }

            return string.Empty;
        }

        public bool launchUrl(string url, bool isHydrationRequired=false)
        {
            bool isLaunch = false;
            try
            {
                // Tracking runs before validation, so a call with an empty URL is still recorded
                // before it fails.
                proxyToQb.TrackLoginSync(string.Format("CAMPS launchUrl workflow UserId={0}, Hydration={1}, Url={2}", getUserAuthID(), isHydrationRequired, url));
                // Throwing here is caught by the method's own catch below, so an empty URL gives a
                // traced error and a return value of false.
                if (string.IsNullOrEmpty(url))
                {
                    throw new Exception("Invalid Url recieved from CAMPS");
                }
                var obj = new Dictionary<string, string>();
                String encodedUrl = HttpUtility.UrlEncode(url);
                obj.Add("URL", encodedUrl);
                // HYDRATION is written only when it is false. When the key is absent, the plugin's
                // Auth property defaults it to "true" and falls through to its configuration
                // check.
                if (!isHydrationRequired) obj.Add("HYDRATION", "false");
                
                string context = JsonConvert.SerializeObject(obj);
                // The JSON is appended without further encoding. With hydration off, the context
                // looks like {"URL":"<encoded>","HYDRATION":"false"}.
                string qbCmd = "qbw:launch_appshell_plugin?pluginid=CampsHelpMenuPlugin&plugincontext=" + context;

                // The method returns false unless this call completes and reports true, because
                // any exception above leaves isLaunch at its initial false.
                isLaunch = proxyToQb.ProcessQBCommand(qbCmd, true);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("CAMPS launchUrl workflow Error: " + ex.ToString());
            }
            return isLaunch;
        }

        public bool runQBCommand(string qbcmd)
        {
            bool isLaunch = false;
            try
            {
                // The command is neither validated nor altered; an empty or null command is passed
                // to ProcessQBCommand as given.
                proxyToQb.TrackLoginSync(string.Format("CAMPS runQBCommand worklow UserId={0}, QBCommand={1}", getUserAuthID(), qbcmd));

                isLaunch = proxyToQb.ProcessQBCommand(qbcmd, true);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("CAMPS runQBCommand worklow Error: " + ex.ToString());
            }
            return isLaunch;
        }

    }
}

/*
 * Decides which address a modal window opens and which auth mode it uses. Context takes a JSON
 * string whose URL field, when present, overrides everything else. Otherwise the active SKU
 * chooses between two endpoint keys read from the environment or config, with a fixed address as
 * the final fallback. Reading Url also checks whether an OAuth2 header exists, and Auth reports
 * QBDT_OII or None from that result, so Url must be read before Auth.
 */
using System;
using System.Linq;
using QuickBooks.AppShell.Plugins.Common;
using ManagedCommon.Utils.Tracing;
using Newtonsoft.Json;
using ManagedConfigEngine;

namespace QuickBooks.AppShell.Plugins.PlusMigration
{
    [AppShellPlugin("PlusMigrationPlugin", null, "Modal", "None",
        AuthRealmRequired = "false",
        WindowTitle = "Explore QuickBooks Desktop Enterprise",
        Width = "1180",
        Height = "720",
        MinWidth = "300",
        MinHeight = "300",
        BringMDIWindowToTop = "false",
        IsWindowResizable = "true",
        HapId = "article000000")]
    internal class PlusMigrationPlugin
    {
        /// <summary>
        /// Keeps the raw text for the getter, while _jsonContext holds the parsed form used by
        /// SafeValue.
        /// </summary>
        private string _contextStr = String.Empty;
        private dynamic _jsonContext;

        public string Context
        {
            get
            {
                return _contextStr;
            }
            set
            {
                _contextStr = value;
                // Invalid JSON is only traced: the raw string is still stored and the previous
                // parsed value stays in place.
                try
                {
                    _jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (Exception e)
                {
                    TraceMessage.Error("Error in DeserializeObject in CampsCefPlugin " + e.Message);
                }
            }
        }

        public string Url
        {
            get
            {
                string strIpdURL = "";
                try
                {
                    strIpdURL = GetPlusMigrationIPDURL();
                    // Runs after the address is chosen and sets the flag that Auth reads. If this
                    // check throws, the flag keeps its earlier value and the chosen address is
                    // still returned.
                    objAccountDetails.CheckAllreadyLoggedIn();
                }
                catch (Exception e)
                {
                    TraceMessage.Error("Error in retrieveing jsonContext value in PlusMigrationPlugin " + e.Message);
                }

                return strIpdURL;
            }
        }

        /// <summary>
        /// Gets the authentication onfiguration that OII should use to grant iframe access to the url.
        /// </summary>
        public string Auth
        {
            get
            {

                // Until Url has been read the flag is still false, so this returns None.
                if (objAccountDetails.IsHydrateUrl)
                {
                    return "QBDT_OII";
                }
                return "None";
            }
        }

        private string SafeValue(string key, string defaultValue)
        {
            try
            {
                // A missing key gives null and so the default. When no context has been parsed,
                // indexing the null dynamic throws and the catch returns the default as well.
                return _jsonContext[key] ?? defaultValue;
            }
            catch (Exception e)
            {
                TraceMessage.Error("Error in retrieveing jsonContext value in PlusMigrationPlugin " + e.Message);
            }
            return defaultValue;
        }

        private string GetPlusMigrationIPDURL()
        {
            string strURL = "";
            try
            {
                string strIPDURL = "";

                strIPDURL = SafeValue("URL", "");

                if (string.IsNullOrEmpty(strIPDURL))
                {
                    //IPD - Plus Migration                                      
                    if (this.objAccountDetails.GetQBFlavor().ToLower().Contains("pro") && !this.objAccountDetails.GetQBFlavor().ToLower().Contains("superpro") && !this.objAccountDetails.GetQBFlavor().ToLower().Contains("professional"))
                    {
                        strIPDURL = getUrlEndpoint("IPD_PRO_PLUS", "dtAppShell", "plusmigProIPDUrl");
                        if (string.IsNullOrEmpty(strIPDURL))
                        {
                            strIPDURL = "https://qbdtsubspaymentcapture.app.example/qbdtpurchase";
                        }
                    }
                    else if (this.objAccountDetails.GetQBFlavor().ToLower().Contains("pre") || this.objAccountDetails.GetQBFlavor().ToLower().Contains("superpro") || this.objAccountDetails.GetQBFlavor().ToLower().Contains("professional") || this.objAccountDetails.GetQBFlavor().ToLower().Contains("wholesale") || this.objAccountDetails.GetQBFlavor().ToLower().Contains("accountant") || this.objAccountDetails.GetQBFlavor().ToLower().Contains("contractor"))
                    {
                        strIPDURL = getUrlEndpoint("IPD_PREM_PLUS", "dtAppShell", "plusmigPreIPDUrl");
                        if (string.IsNullOrEmpty(strIPDURL))
                        {
                            strIPDURL = "https://qbdtsubspaymentcapture.app.example/qbdtpurchase";
                        }
                    }
                    else
                    {
                        // Any SKU matching neither list, and any branch whose endpoint lookup
                        // comes back empty, gets the same fixed address.
                        strIPDURL = "https://qbdtsubspaymentcapture.app.example/qbdtpurchase";
                    }
                }

                if (!string.IsNullOrEmpty(strIPDURL))
                {
                    strURL = strIPDURL;
                }
            }
            catch(Exception ex)
            {
                TraceMessage.Warning(string.Format("Exception in GetPlusMigrationIPDURL : {0}", ex));
            }   

            return strURL ?? "";
        }
        /// <summary>
        /// Tries the environment's base URL for cloudXMLKey first, then the DCE section and key,
        /// and returns the first non-empty value. If both are empty, or an exception is traced, it
        /// returns whatever the last lookup produced.
        /// </summary>
        public string getUrlEndpoint(string cloudXMLKey, string DCESectionName, string DCEURLKey)
        {
            String url = String.Empty;
            try
            {
                if (!String.IsNullOrEmpty(cloudXMLKey))
                {
                    ManagedCommon.QBEnvironment.QBEnvironment _env = ManagedCommon.QBEnvironment.QBEnvironment.CreateQBEnvironment();
                    if (_env != null)
                    {
                        url = _env.ReadBaseURLForKey(cloudXMLKey);
                        if (!String.IsNullOrEmpty(url))
                        {
                            return url;
                        }
                    }
                }
                if (!String.IsNullOrEmpty(DCESectionName))
                {
                    url = ConfigHelper.GetValueFromDCE(DCESectionName, DCEURLKey);
                    if (!String.IsNullOrEmpty(url))
                    {
                        return url;
                    }
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Warning(string.Format("Exception in getUrlEndpoint : {0}", ex));
            }
            return url;
        }
        /// <summary>
        /// Shared by Url, Auth and the SKU checks, so the flag set while reading Url persists for
        /// later Auth reads on the same instance.
        /// </summary>
        PlusMigrationFetchAccountDetails objAccountDetails = new PlusMigrationFetchAccountDetails();
    }
}

/*
 * Supplies registration data to browser-side JavaScript as the WebRegData object: license,
 * install, product and version values from ProxyToQb, and machine details gathered from the native
 * FeaturesBridge library, the network stack and WMI queries. Every getter wraps its work in
 * try/catch, logs failures through TraceMessage, and returns an empty string (or false for
 * runQBCommand) rather than throwing. The WMI getters either join the values from every returned
 * object, each followed by "_", or keep only the last object's value.
 */
using System;
using System.Globalization;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.WebRegistration
{
    [AppShellJSObject("WebRegData", PluginId = "WebRegMigrationPlugin")]
    class WebRegMigrationBizLogic
    {
        /// <summary>
        /// Added to the host's major version number to produce a year in GetVersionYear.
        /// </summary>
        private const int QBVERSION_BASE_YEAR = 1990;
        /// <summary>
        /// One ProxyToQb instance is created per object and shared by all the getters below.
        /// </summary>
        private ProxyToQb proxyToQb = new ProxyToQb();

        internal class QBProxy
        {
            /// <summary>
            /// P/Invoke into the native FeaturesBridge.DLL; a missing DLL or entry point surfaces
            /// as an exception, which GetMachineID catches.
            /// </summary>
            [DllImport("FeaturesBridge.DLL")]
            public static extern String GetMachineID();
        }

        public string GetDetailedSlipStream()
        {
            try
            {
                return proxyToQb.GetReleaseString();
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic:: Exception in retrieveing DetailedSlipStream " + e.Message);
            }
            return "";
        }

        public string GetDistributionChannel()
        {
            try
            {
                return proxyToQb.GetDistributionChannel();
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic:: Exception in retrieveing DistributionChannel " + e.Message);
            }
            return "";
        }

        public string GetLicenseNumber()
        {
            try
            {
                // Dashes are removed after trimming, so a value such as " 1234-5678 " comes back
                // as "12345678".
                return proxyToQb.GetLicenseNumber().Trim().Replace("-", String.Empty);
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic:: Exception in retrieveing LicenseNumber " + e.Message);
            }
            return "";
        }

        public string GetProductName()
        {
            try
            {
                return "QuickBooks";
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic:: Exception in retrieveing productName " + e.Message);
            }
            return "";
        }

        public string GetProductNumber()
        {
            try
            {
                // Same normalisation as the license number: surrounding whitespace and every dash
                // are removed.
                return proxyToQb.GetInstallNo().Trim().Replace("-", String.Empty); ;
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic:: Exception in retrieveing ProductNumber " + e.Message);
            }
            return "";
        }

        public string GetQBFlavor()
        {
            try
            {
                return proxyToQb.GetActiveSku();
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic:: Exception in retrieveing QBFlavor " + e.Message);
            }
            return "";
        }

        public string GetSeats()
        {
            try
            {
                return proxyToQb.GetSeats().ToString();
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic:: Exception in retrieveing seats " + e.Message);
            }
            return "";
        }

        public string GetVersionYear()
        {
            try
            {
                int RealVersion;
                // Example: a major version of "34" gives 1990 + 34 = 2024. A non-numeric version
                // fails TryParse and falls through to "".
                if (Int32.TryParse(proxyToQb.GetMajorVersion(), out RealVersion))
                {
                    int version = QBVERSION_BASE_YEAR + RealVersion;
                    return version.ToString();
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic:: Exception in retrieveing VersionYear " + e.Message);
            }
            return "";
        }

        public bool runQBCommand(string qbcmd)
        {
            bool result = false;
            try
            {
                result = proxyToQb.ProcessQBCommand(qbcmd, true);
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic::RunQBCommand failed: " + e.Message);
            }
            return result;
        }

        public string GetMachineID()
        {
            try
            {
                return QBProxy.GetMachineID();
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic::GetMachineID failed: " + e.Message);
            }
            return "";
        }

        public string GetTimeAndZone()
        {
            TimeZone localZone = TimeZone.CurrentTimeZone;
            // DateTime.Now is local time, so this converts it to UTC before formatting.
            DateTime utcTime = localZone.ToUniversalTime(DateTime.Now);
            try
            {
                // Always appends StandardName, even while daylight saving time is in effect.
                return utcTime.ToString() + " " + localZone.StandardName;
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic::GetTimeAndZone failed: " + e.Message);
            }
            return "";
        }

        public string GetCultureInfo()
        {
            try
            {
                return CultureInfo.InstalledUICulture.Name;
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebRegMigrationBizLogic:: Exception in retrieveing Locale " + e.Message);
            }
            return "";
        }

        public string GetLocalIPAddress()
        {
            string retString = "";
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                // Only IPv4 addresses are kept, and each match overwrites the last, so the result
                // is the final IPv4 entry in the list, or "" if there is none.
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        retString = ip.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebregistrationMigrationBizLogic:: Exception in retrieving local IP address " + e.Message);
            }
            return retString;
        }

        public string GetBoardSerialNumber()
        {
            string retString = "";
            try
            {
                var searcher = new ManagementObjectSearcher();
                searcher.Query.QueryString = "SELECT SerialNumber FROM Win32_BaseBoard";
                // Each non-empty serial is followed by "_". Two boards with serials "A" and "B"
                // give "A_B_", and none gives "".
                foreach (var process in searcher.Get())
                {
                    if (!string.IsNullOrEmpty(process.GetPropertyValue("SerialNumber").ToString()))
                    {
                        retString = retString + process.GetPropertyValue("SerialNumber").ToString();
                        retString = retString + "_";
                    }
                }
            }
            catch (System.Exception e)
            {
                TraceMessage.Error("WebregistrationMigrationBizLogic:: Exception in retrieving board serial number " + e.Message);
            }
            return retString.ToString();
        }

        public string GetBiosId()
        {
            string retString = "";
            try
            {
                var searcher = new ManagementObjectSearcher();
                searcher.Query.QueryString = "SELECT SerialNumber FROM Win32_BIOS";
                foreach (var process in searcher.Get())
                {
                    // Each serial is wrapped in double quotes before the separator, so a BIOS
                    // serial X yields "X" in quotes followed by "_", for example "\"X\"_".
                    if (!string.IsNullOrEmpty(process.GetPropertyValue("SerialNumber").ToString()))
                    {
                        retString = retString + '\"';
                        retString = retString + process.GetPropertyValue("SerialNumber").ToString();
                        retString = retString + '\"';
                        retString = retString + "_";
                    }
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebregistrationMigrationBizLogic:: Exception in retrieving bios id " + e.Message);
            }
            return retString.ToString();
        }

        public string GetComputerName()
        {
            string retString = "";
            try
            {
                retString = System.Environment.MachineName;
            }
            catch (System.Exception e)
            {
                TraceMessage.Error("WebregistrationMigrationBizLogic:: Exception in retrieving computer name " + e.Message);
            }
            return retString.ToString();
        }

        public string GetUUID()
        {
            string retString = "";
            try
            {
                var searcher = new ManagementObjectSearcher();
                searcher.Query.QueryString = "SELECT Uuid FROM Win32_ComputerSystemProduct";
                // If WMI returns several objects, only the last one's Uuid is kept.
                foreach (ManagementObject process in searcher.Get())
                {
                    retString = process.GetPropertyValue("Uuid").ToString();
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebregistrationMigrationBizLogic:: Exception in retrieving UUID " + e.Message);
            }
            return retString;
        }

        public string GetCSProductName()
        {
            string retString = "";
            try
            {
                var searcher = new ManagementObjectSearcher();
                searcher.Query.QueryString = "SELECT Name FROM Win32_ComputerSystemProduct";
                // Like GetUUID, only the last returned object's Name survives.
                foreach (var process in searcher.Get())
                {
                    retString = process.GetPropertyValue("Name").ToString();
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebregistrationMigrationBizLogic:: Exception in retrieving cs product name " + e.Message);
            }
            return retString;
        }

        public string GetCpuIds()
        {
            string retString = "";
            try
            {
                var searcher = new ManagementObjectSearcher();
                
                searcher.Query.QueryString = "Select ProcessorId FROM Win32_Processor";
                // Same joining rule as the board serial: each non-empty processor id is followed
                // by "_", one entry per processor WMI reports.
                foreach (var process in searcher.Get())
                {
                    if (!string.IsNullOrEmpty(process.GetPropertyValue("ProcessorId").ToString()))
                    {
                        retString = retString + process.GetPropertyValue("ProcessorId").ToString();
                        retString = retString + "_";
                    }
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("WebregistrationMigrationBizLogic:: Exception in retrieving cpu id " + e.Message);
            }
            return retString.ToString();
        }
    }
}

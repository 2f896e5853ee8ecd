/*
 * Exposes installation and license details from ProxyToQb and QIMWrapper, tagged as an
 * AppShellJSObject named QBData, along with a command runner and a disk-space check. Each getter
 * returns its value as a string. On any exception it traces the message and returns an empty
 * string, so a failure looks the same as a genuinely empty value.
 */
using System;
using System.IO;
using LeftNavigationPane.MyApplications.Model;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using QuickBooks.AppShell.Plugins.Common;

namespace QuickBooks.AppShell.Plugins.PlusMigration
{
    [AppShellJSObject("QBData", PluginId = "PlusMigrationPlugin")]
    internal class PlusMigrationBizLogic : QBDTLogin
    {
        private ProxyToQb proxyToQb = new ProxyToQb();

        public string getQBFlavor()
        {
            try
            {
                return proxyToQb.GetActiveSku();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PlusMigrationBizLogic:: Exception in retrieveing QBFlavor " + ex.Message);
            }
            return "";
        }

        public string getLicenseKey()
        {
            try
            {
                return proxyToQb.GetLicenseNumber();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PlusMigrationBizLogic:: Exception in retrieveing LicenseKey " + ex.Message);
            }
            return "";
        }

        public string getProductNumber()
        {
            try
            {
                // Trims surrounding whitespace and drops every hyphen, so an install number such
                // as 123-4567 becomes 1234567.
                return proxyToQb.GetInstallNo().Trim().Replace("-", string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PlusMigrationBizLogic:: Exception in retrieveing ProductNumber " + ex.Message);
            }
            return "";
        }

        public string getQBMajorNumber()
        {
            try
            {
                return proxyToQb.GetMajorVersion();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PlusMigrationBizLogic:: Exception in retrieveing QBMajorNumber " + ex.Message);
            }
            return "";
        }

        public string getQBMinorNumber()
        {
            try
            {
                return proxyToQb.GetMinorVersion();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PlusMigrationBizLogic:: Exception in retrieveing QBMinorNumber " + ex.Message);
            }
            return "";
        }

        public string getSeats()
        {
            try
            {
                // The integer count becomes its decimal text, so 5 gives "5". A failed read gives
                // an empty string, not 0.
                int seatCount = proxyToQb.GetSeats();
                return seatCount.ToString();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PlusMigrationBizLogic:: Exception in retrieveing seats " + ex.Message);
            }
            return "";
        }

        public string getIUSUserID()
        {
            try
            {
                // The ID is turned into text; a failure anywhere in the call returns an empty
                // string.
                return proxyToQb.GetIUSUserId().ToString();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PlusMigrationBizLogic:: Exception in retrieveing userID " + ex.Message);
            }
            return "";
        }
        public string getUserAuthID()
        {
            try
            {
                return QIMWrapper.GetUserAuthID();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PlusMigrationBizLogic:: Exception in retrieveing authID " + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Returns whatever ProcessQBCommand reports, passing true as its second argument. An
        /// exception yields false, the same as a reported failure.
        /// </summary>
        public bool runQBCommand(string qbcmd)
        {
            bool rc = false;
            try
            {
                rc = proxyToQb.ProcessQBCommand(qbcmd, true);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PlusMigrationBizLogic::RunQBCommand failed: " + ex.Message);
            }
            return rc;
        }

        /// <summary>
        /// Reports the bytes available to the current user on drive C, which can be less than the
        /// drive's total free space under quotas. Unlike the getters above, exceptions such as a
        /// drive that is not ready reach the caller.
        /// </summary>
        public long GetFreeDiskSpace()
        {
            DriveInfo driveInfo = new DriveInfo("C");
            return driveInfo.AvailableFreeSpace;
        }
    }
}

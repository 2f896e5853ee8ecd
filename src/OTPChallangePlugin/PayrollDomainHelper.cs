/*
 * Answers realm, role and user questions for the payroll MFA script by calling QBProxy or a new
 * ProxyToQb on each call. Each method catches its own exceptions, logs them through OIIMFALogger
 * and returns a fallback such as 0, false or an empty string. canInvitePayrollManagers combines
 * the realm, master-admin and role-count checks into a single decision.
 */
namespace QuickBooks.AppShell.Plugins.OTPChallangePlugin
{
    using QuickBooks.AppShell.Plugins.Common.OIIMFA;
    using System;
    using System.Text.RegularExpressions;
    using System.Web;

    public class PayrollDomainHelper
    {
        public int getRealmUserCountInRoles(string roles, ref int totalUsers)
        {
            int usersCount = 0;
            // Reset first so the caller's earlier value is not left in place when the call fails.
            totalUsers = 0;
            try
            {
                // Returns the count of users in the given roles and fills totalUsers through the
                // ref argument; true is passed as the third argument.
                usersCount = QBProxy.getRealmUserCountInRoles(roles, ref totalUsers, true);
                string infoMessage = string.Format("Users in Role of {0} = {1} from Total Users = {2}.", roles, usersCount, totalUsers);
                OIIMFALogger.LogOIIMFAMessage(
                OIIMFALogger.MessageType.INFO,
                "PayrollDomainHelper::getRealmUserCountInRoles",
                infoMessage);
            }
            catch (Exception ex)
            {
                OIIMFALogger.LogOIIMFAMessage(
                OIIMFALogger.MessageType.ERROR,
                "PayrollDomainHelper::getRealmUserCountInRoles",
                "Error occured while getting users for role.",
                exceptionDetail: ex.ToString());
            }

            return usersCount;
        }

        public String getMaskedEMail()
        {
            string maskedEmail = "";
            try
            {
                maskedEmail = Regex.Replace(QBProxy.GetIAMUserId(), @"(\d|.{1})(?<=.).(?=[^@]*?@)", "$1*");
            }
            catch (Exception ex)
            {
                OIIMFALogger.LogOIIMFAMessage(
                    OIIMFALogger.MessageType.ERROR,
                    "PayrollDomainHelper::getMaskedEMail",
                    "Exception in getMaskedEMail.",
                    exceptionDetail: ex.ToString());
            }

            return maskedEmail;
        }

        public String getCompanyName()
        {
            string companyName = "";
            try
            {
                // A new ProxyToQb is created on each call rather than kept in a field.
                var proxyToQb = new ManagedCommon.Utils.ProxyToQb();
                companyName = proxyToQb.GetCompanyName();
            }
            catch (Exception ex)
            {
                OIIMFALogger.LogOIIMFAMessage(
                    OIIMFALogger.MessageType.ERROR,
                    "PayrollDomainHelper::getCompanyName",
                    "Exception in getCompanyName.",
                    exceptionDetail: ex.ToString());
            }

            return companyName;
        }

        public Boolean getIsUserMMaOrCAa()
        {
            bool isAdmin = false;
            try
            {
                string realmId = QBProxy.GetRealmId();
                if (!string.IsNullOrEmpty(realmId))
                {
                    // The realm id is passed by ref to the admin check; with no realm id the check
                    // is skipped and false is returned.
                    isAdmin = QBProxy.IsUserAdminOfRealm(ref realmId);
                }
            }
            catch (Exception ex)
            {
                OIIMFALogger.LogOIIMFAMessage(
                    OIIMFALogger.MessageType.ERROR,
                    "PayrollDomainHelper::getIsUserMMaOrCAa",
                    "Exception in getIsUserMMaOrCAa.",
                    exceptionDetail: ex.ToString());
            }
            return isAdmin;
        }

        public Boolean getIsAdminUser()
        {
            bool isAdmin = false;
            try
            {
                var proxyToQb = new ManagedCommon.Utils.ProxyToQb();
                // Unlike the realm-based checks, this asks ProxyToQb directly and needs no realm
                // id.
                isAdmin = proxyToQb.IsAdminUser();
            }
            catch (Exception ex)
            {
                OIIMFALogger.LogOIIMFAMessage(
                    OIIMFALogger.MessageType.ERROR,
                    "PayrollDomainHelper::getIsAdminUser",
                    "Exception in getIsAdminUser.",
                    exceptionDetail: ex.ToString());
            }
            return isAdmin;
        }

        public Boolean isMMAUser()
        {
            bool isMMa = false;
            try
            {
                string realmId = QBProxy.GetRealmId();
                if (!string.IsNullOrEmpty(realmId))
                {
                    isMMa = QBProxy.IsUserMasterAdminOfRealm(ref realmId);
                }
            }
            catch (Exception ex)
            {
                OIIMFALogger.LogOIIMFAMessage(
                    OIIMFALogger.MessageType.ERROR,
                    "PayrollDomainHelper::isMMAUser",
                    "Exception in isMMAUser.",
                    exceptionDetail: ex.ToString());
            }
            return isMMa;
        }

        public Boolean isRealmAvailable()
        {
            bool realmAvailable = false;
            try
            {
                // True only when a realm id is present; an exception counts as unavailable.
                realmAvailable = !string.IsNullOrEmpty(QBProxy.GetRealmId());
            }
            catch (Exception ex)
            {
                OIIMFALogger.LogOIIMFAMessage(
                    OIIMFALogger.MessageType.ERROR,
                    "PayrollDomainHelper::isRealmAvailable",
                    "Exception in isRealmAvailable.",
                    exceptionDetail: ex.ToString());
            }
            return realmAvailable;
        }

        public Boolean canInvitePayrollManagers(string roles, bool forMMAOnly, bool includeQBDTUsers)
        {
            bool canInvite = false;
            try
            {
                string realmId = QBProxy.GetRealmId();
                // An empty roles string or a missing realm id both log "Invalid Roles" and return
                // false.
                if (!string.IsNullOrEmpty(roles) && !string.IsNullOrEmpty(realmId))
                {
                    if (forMMAOnly)
                    {
                        if (QBProxy.IsUserMasterAdminOfRealm(ref realmId))
                        {
                            int totalUsers = 0;
                            int usersCount = getRealmUserCountInRoles(roles, ref totalUsers);
                            // Invites are allowed only when the realm has more than one user and
                            // none of them hold the given roles; e.g. 3 users with 0 in the roles
                            // gives true, 1 user gives false, and 3 users with 1 in the roles
                            // gives false. A failed count returns 0 with 0 total users, which
                            // gives false.
                            canInvite = totalUsers > 1 && usersCount == 0;
                        }
                    }
                }
                else
                {
                    OIIMFALogger.LogOIIMFAMessage(
                        OIIMFALogger.MessageType.ERROR,
                        "PayrollDomainHelper::canInvitePayrollManagers",
                        "Invalid Roles");
                }
            }
            catch (Exception ex)
            {
                OIIMFALogger.LogOIIMFAMessage(
                    OIIMFALogger.MessageType.ERROR,
                    "PayrollDomainHelper::canInvitePayrollManagers",
                    "Exception in canInvitePayrollManagers.",
                    exceptionDetail: ex.ToString());
            }
            // Logged on every path, including after an exception.
            OIIMFALogger.LogOIIMFAMessage(
                   OIIMFALogger.MessageType.INFO,
                   "PayrollDomainHelper::canInvitePayrollManagers",
                   canInvite ? "canInvitePayrollManagers returning true" : "canInvitePayrollManagers returning false");
            return canInvite;
        }

    }
}

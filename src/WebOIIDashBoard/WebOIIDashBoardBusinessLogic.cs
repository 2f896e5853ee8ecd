/*
 * Registered under the name QBDTWebOIIDashBoard through AppShellJSObject, and each public method
 * forwards to exactly one QBProxy call. The company, user, realm and admin methods catch any
 * exception, trace it through TraceMessage.Error, and return a fallback of an empty string or
 * false. The version, release, MAS and SKU methods have no try block, so their results and
 * exceptions pass straight to the caller. getCompanyName and isAdminUser are virtual and can be
 * overridden.
 */
using System;
using QuickBooks.AppShell.Plugins.Common;
using ManagedCommon.QBEnvironment;
using System.Runtime.InteropServices;
using ManagedCommon.Utils.Tracing;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.CodeDom;
using ManagedCommon.Utils;
using Microsoft.Win32;

namespace QuickBooks.AppShell.Plugins.WebOIIDashBoard
{
   [AppShellJSObject("QBDTWebOIIDashBoard", PluginId = "WebOIIDashBoard")]
   class WebOIIDashBoardBusinessLogic
    {
        public int getQBMajorVersion()
        {
            return QBProxy.GetQBMajorVersion();
        }
        public string getMinorVersion()
        {
            return QBProxy.GetReleaseString();
        }
        public virtual string getCompanyName()
        {
            // Starts empty so that a thrown exception still returns "", but a zero pointer makes
            // PtrToStringAnsi return null.
            string CompanyName = "";

            try
            {
                IntPtr companyName = QBProxy.GetCompanyName();
                CompanyName = Marshal.PtrToStringAnsi(companyName);
            }
            catch (Exception e)
            {
                TraceMessage.Error("Error in GetCompanyName method:" + e);
            }

            return CompanyName;
        }
        
        public string getCompanyFileGuid()
        {
            string companyGuid = string.Empty;
            try
            {
                // Starting at zero lets the check below tell whether the native call set a
                // pointer; if it did not, the method returns string.Empty.
                IntPtr companyGuidPtr = IntPtr.Zero;
                QBProxy.GetCompanyGuid(ref companyGuidPtr);
                if (companyGuidPtr != IntPtr.Zero)
                {
                    // The text is copied before DeleteString runs, so the returned string does not
                    // depend on the native buffer.
                    companyGuid = Marshal.PtrToStringAnsi(companyGuidPtr);
                    QBProxy.DeleteString(companyGuidPtr);
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("Get Company GUID failed. Error:" + e.ToString());
            }
            return companyGuid;
        }
        public string getOIIUserName()
        {
            string userName = string.Empty;
            // Any exception from the native call leaves userName as string.Empty.
            try
            {
                userName = QBProxy.GetIAMUserId();
            }
            catch (Exception e)
            {
                TraceMessage.Error("Exception in GetIUSRealmId: " + e.Message);
            }
            return userName;
        }
        public string getIUSRealmId()
        {
            string realmId = string.Empty;
            try
            {
                realmId = QBProxy.GetRealmId();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in GetIUSRealmId: " + ex.Message);
            }
            return realmId;
        }

        public virtual bool isAdminUser()
        {
            // Defaults to false, so a failed native call reports the user as not an admin.
            bool bisAdminUser = false;

            try
            {
                bisAdminUser = QBProxy.IsAdminUser();
            }
            catch (Exception e)
            {
                TraceMessage.Error("Error in IsAdminUser method:" + e.Message);
            }

            return bisAdminUser;

        }
        public bool isMASEnable()
        {
            // With no try block here, a failure to load or call the native library reaches the
            // caller as an exception.
            return QBProxy.IsMASEnable();
        }
        public string getQBSKU()
        {
            return QBProxy.GetActiveSku();
        }
    }
}

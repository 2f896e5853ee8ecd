using System;
using System.Runtime.InteropServices;

namespace QuickBooks.AppShell.Plugins.Common
{
    /// <summary>The open company file, as the plug-in windows name it in their URLs.</summary>
    class CommonBizObjects
    {
        public static CommonBizObjects Instance { get; } = new CommonBizObjects();

        public string GetRealmId()
        {
            return CommonPluginHelper.GetRealmId();
        }

        public string GetCompanyFileGuid()
        {
            string companyGuid = string.Empty;
            IntPtr companyGuidPtr = IntPtr.Zero;
            CommonPluginHelper.GetCompanyGuid(ref companyGuidPtr);
            if (companyGuidPtr != IntPtr.Zero)
            {
                companyGuid = Marshal.PtrToStringAnsi(companyGuidPtr);
                CommonPluginHelper.DeleteString(companyGuidPtr);
            }
            return companyGuid;
        }
    }
}

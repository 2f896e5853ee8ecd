/*
 * Collects the native entry points that WebOIIDashBoardBusinessLogic forwards to for version,
 * company, user and SKU data. Calls declared as returning string or bool are converted by the
 * runtime. GetCompanyName returns a raw pointer, and GetCompanyGuid fills one through a ref
 * argument; the business logic reads both as ANSI text and passes only the GUID pointer to
 * DeleteString.
 */
using System;
using System.Runtime.InteropServices;

namespace QuickBooks.AppShell.Plugins.WebOIIDashBoard
{
    class QBProxy
    {
        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "GetQBMajorVersion")]
        public static extern Int32 GetQBMajorVersion();

        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "GetReleaseString")]
        public static extern string GetReleaseString();

        /// <summary>
        /// Declared as IntPtr rather than string, so the runtime does not convert this result;
        /// getCompanyName reads it with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport("FeaturesBridge.dll",
                   CallingConvention = CallingConvention.Cdecl, 
                   EntryPoint = "GetCompanyName")]
        public static extern IntPtr GetCompanyName();

        [DllImport("FeaturesBridge.DLL",
                  CallingConvention = CallingConvention.Cdecl,
                  EntryPoint = "GetRealmId")]
        public static extern string GetRealmId();

        [DllImport("FeaturesBridge.DLL",
                   CallingConvention = CallingConvention.Cdecl,
                   EntryPoint = "IsAdminUser")]
        public static extern bool IsAdminUser();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetNumberOfUsersInCompany")]
        public static extern Int32 GetNumberOfUsersInCompany();

        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "IsMASEnable")]
        public static extern bool IsMASEnable();

        /// <summary>
        /// Returns nothing and writes its result into the ref pointer instead; the caller starts it
        /// at IntPtr.Zero, so a value still at zero afterwards means no GUID was supplied.
        /// </summary>
        [DllImport("FeaturesBridge.DLL",
                   CallingConvention = CallingConvention.Cdecl,
                   EntryPoint = "GetCompanyGuid")]
        public static extern void GetCompanyGuid(ref IntPtr companyGuid);

        [DllImport("FeaturesBridge.DLL",
                  CallingConvention = CallingConvention.Cdecl,
                  EntryPoint = "GetIAMUserId")]
        public static extern string GetIAMUserId();

        /// <summary>
        /// Called only after the GUID text has been copied into a managed string, so the pointer is
        /// not read after this call.
        /// </summary>
        [DllImport("FeaturesBridge.DLL",
                  CallingConvention = CallingConvention.Cdecl,
                  EntryPoint = "DeleteString")]
        public static extern bool DeleteString(IntPtr ptrString);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetActiveSku")]
        public static extern string GetActiveSku();
    }
}

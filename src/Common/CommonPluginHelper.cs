/*
 * Declares the managed entry points for native exports used across the plugins. Most come from one
 * bridge library; the rest are the Windows loader call SetDllDirectory and a version-lookup export
 * from a second library. The runtime loads each library lazily, on the first call of one of its
 * imports, so SetDllDirectory has to run before that first call when the library sits outside the
 * default search path. Declarations without a CallingConvention use the platform default, so each
 * one must match how its export was built.
 */
using QuickBooks.Browser;
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using QuickBooks.AppShell.Plugins.Common.OIIMFA;

namespace QuickBooks.AppShell.Plugins.Common
{
    class CommonPluginHelper
    {


        /// <summary>
        /// A bool return is marshalled by default as a 4-byte Win32 BOOL, so the export has to
        /// return an int-sized value.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        public static extern bool IsAdminUser();

        /// <summary>
        /// For a string return, the marshaller copies the native buffer and then frees it with
        /// CoTaskMemFree, so the native side has to allocate the buffer that way.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        public static extern string GetQBVersionAsJSON();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetRealmId();

        [DllImport("FeaturesBridge.DLL")]
        public static extern bool IsInMultiUserMode();

        /// <summary>
        /// The ref BSTR lets the callee both read the realm id and replace it, and any replacement
        /// shows up in the caller's variable.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        public static extern bool IsUserMasterAdminOfRealm([MarshalAs(UnmanagedType.BStr)] ref string realmId);

        [DllImport("FeaturesBridge.DLL")]
        public static extern bool IsUserAdminOfRealm([MarshalAs(UnmanagedType.BStr)] ref string realmId);

        [DllImport("FeaturesBridge.DLL")]
        public static extern string GetCompanyFileNameAndPath();

        /// <summary>
        /// The GUID comes back as a raw pointer, not a managed string, so the marshaller neither
        /// copies nor frees it and the caller handles the conversion.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetCompanyGuid(ref IntPtr companyGuid);

        /// <summary>
        /// Takes a raw IntPtr, the same type GetCompanyGuid fills, and reports the outcome as a
        /// bool.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeleteString(IntPtr ptrString);

        [DllImport("FeaturesBridge.DLL")]
        public static extern string GetActiveSku();

        /// <summary>
        /// Unlike the other string returns here, this one is read as an ANSI string.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        [return:MarshalAs(UnmanagedType.LPStr)]
        public static extern string GetQBVersionYear();

        [DllImport("FeaturesBridge.DLL")]
        public static extern bool GetPersonasOfRealm([MarshalAs(UnmanagedType.BStr)] ref string retPersonas);

        [DllImport("FeaturesBridge.DLL")]
        public static extern bool IsOfferingIDPresentInGrants(string RealmID, string offeringID);

        [DllImport("FeaturesBridge.DLL")]
        public static extern string GetCFPreferenceValues(string prefName);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetCFPreferenceValues(string prefName, string prefValue);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetInternalRecNumFromListIDForCOA(string sdkListId);

        /// <summary>
        /// The JSON arrives through the ref BSTR rather than as a return value; onlyMajorVersions
        /// is false when omitted.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        public static extern void GetInstalledQBVersionsAsJson([MarshalAs(UnmanagedType.BStr)] ref string installedQBVersionsJson, bool onlyMajorVersions = false);
    
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a call failed, and CharSet.Auto
        /// binds the Unicode variant on current Windows.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Returns a status code and also fills versions and retCode through its ref parameters;
        /// the string arguments travel as BSTRs.
        /// </summary>
        [DllImport("AppVR.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 getInstalledBinaryVersionsForProductOrgSerialized(
            [MarshalAs(UnmanagedType.BStr)] string orgName,
            [MarshalAs(UnmanagedType.BStr)] string productName,
            [MarshalAs(UnmanagedType.BStr)] string binaryName,
            Int32 format,
            [MarshalAs(UnmanagedType.BStr)] string bstrResponseParams,
            [MarshalAs(UnmanagedType.BStr)] ref string versions,
            ref Int32 retCode);
    }
}

/*
 * Declares cdecl entry points into two native libraries. The FeaturesBridge calls return raw
 * pointers that the caller must convert itself, while GetCompanyFileAuthId's return is marshaled
 * as a BSTR, so the runtime builds the managed string.
 */
using System;
using System.Runtime.InteropServices;

namespace QuickBooks.AppShell.Plugins.ShippingManagerSetupPlugin
{
   class NativeMethods
   {
        [DllImport("FeaturesBridge.dll",
        CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCompanyInfo")]
        public static extern IntPtr GetCompanyInfo();

        [DllImport("FeaturesBridge.dll",
        CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCompanyEmailID")]
        public static extern IntPtr GetCompanyEmailID();

        [DllImport("qbmas32.dll",
        CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCompanyFileAuthId")]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern string GetCompanyFileAuthId();
    }
}

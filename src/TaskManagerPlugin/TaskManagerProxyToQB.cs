/*
 * Declares P/Invoke entry points into FeaturesBridge.DLL that TaskManagerBusinessLogic calls,
 * mostly from a browser control's UI thread.
 */
using System;
using System.Runtime.InteropServices;

namespace QuickBooks.AppShell.Plugins.TaskManagerPlugin
{
    class TaskManagerProxyToQB
    {
        /// <summary>
        /// For string returns, the .NET marshaler copies the native char* and frees it with
        /// CoTaskMemFree, so the native side must allocate the string that way.
        /// </summary>
        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "GetApproversList")]
        public static extern string GetApproversList();

        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "GetUserList")]
        public static extern string GetUserList();

        /// <summary>
        /// Comments are sent as an ANSI LPStr, and the Int32 result goes straight back to the page
        /// as a status code.
        /// </summary>
        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "ApproveTxn")]
        public static extern Int32 ApproveTxn([MarshalAs(UnmanagedType.I4)] Int32 txnId, Int32 tView, [MarshalAs(UnmanagedType.LPStr)] string comments);

        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "RejectTxn")]
        public static extern Int32 RejectTxn([MarshalAs(UnmanagedType.I4)] Int32 txnId, Int32 tView,  [MarshalAs(UnmanagedType.LPStr)] string comments);

        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "GetQBVersionAsJSON")]
        public static extern string GetQBVersionAsJSON();

        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "GetApprovalData")]
        public static extern string GetApprovalData([MarshalAs(UnmanagedType.I8)] Int64 txnId);
        
        /// <summary>
        /// A bool return is marshaled as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "IsAdminUser")]
        public static extern bool IsAdminUser();

        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "OnExecuteQBCommandQBMoneyBar")]
        public static extern void OnExecuteQBCommandQBMoneyBar(
           string id);

        /// <summary>
        /// Unlike the string-returning imports, this one passes back a raw pointer and uses cdecl.
        /// The caller copies the string and must then release it with DeleteString, which is also
        /// cdecl.
        /// </summary>
        [DllImport("FeaturesBridge.DLL",
                   CallingConvention = CallingConvention.Cdecl,
                   EntryPoint = "GetCompanyGuid")]
        public static extern void GetCompanyGuid(ref IntPtr companyGuid);

        [DllImport("FeaturesBridge.DLL",
                  CallingConvention = CallingConvention.Cdecl,
                  EntryPoint = "DeleteString")]
        public static extern bool DeleteString(IntPtr ptrString);

        [DllImport("FeaturesBridge.DLL",
        EntryPoint = "syncAutoRejectedData")]
        public static extern bool syncAutoRejectedData([MarshalAs(UnmanagedType.I4)] Int32 txnId, Int32 tView);
    }
}

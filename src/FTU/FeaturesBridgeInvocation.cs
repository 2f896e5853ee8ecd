namespace QuickBooks.AppShell.Plugins.FTU
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>The FTU dashboard's calls into FeaturesBridge.</summary>
    static class FeaturesBridgeInvocation
    {
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetFeatureDiscoveryDashboardConfig();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string GetQBVersionYear();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSurveyVisibility(string surveyId);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetRealmId();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetCompanyGuid(ref IntPtr companyGuid);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeleteString(IntPtr ptrString);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetSurveyDataFromId(string surveyId);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PushSurveyData(string surveyId, string surveyData);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetDiscoveryWalkthroughName(string walkthroughRuleString);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void MarkGuidedWalkthroughSeen(string walkthroughName);
    }
}

/*
 * Declares four static entry points into FeaturesBridge.DLL: two take no arguments and return
 * strings, one passes a string and returns nothing, and one returns a Boolean. None sets
 * CallingConvention, so each uses the platform default.
 */
using System;
using System.Runtime.InteropServices;

namespace QuickBooks.AppShell.Plugins.ShippingManagerSetupPlugin
{
   class FEATURESBRIDGE
    {
        [DllImport("FeaturesBridge.DLL",
         EntryPoint = "GetMMAUserIdOfRealm")]
        public static extern string GetMMAUserIdOfRealm();

        [DllImport("FeaturesBridge.DLL",
		    EntryPoint = "GetSybaseAdminName")]
        public static extern string GetSybaseAdminName();
     
        [DllImport("FeaturesBridge.DLL",
         EntryPoint = "WriteToDBSOFW")]
        public static extern void WriteToDBSOFW(string args);

        [DllImport("FeaturesBridge.DLL",
         EntryPoint = "isOutlookAvailableAndConfigured")]
        public static extern Boolean isOutlookAvailableAndConfigured();
    }
}

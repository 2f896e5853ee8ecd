/*
 * Binds one static method to a cdecl function in FeaturesBridge.DLL, loaded on first call.
 */
using System;
using System.Runtime.InteropServices;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    class Featuresbridge
    {
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ProcessCustomBrowserCommand(String qbCmd, bool bModalWindow);
    }
}

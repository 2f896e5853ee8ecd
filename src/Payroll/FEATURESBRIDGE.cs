/*
 * Declares P/Invoke entry points into the native FeaturesBridge.DLL. They send tracking events as
 * plain strings and read contact details and the subscription end date back into StringBuilder
 * buffers that the caller supplies.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    class FEATURESBRIDGE
    {
        [DllImport("FeaturesBridge.DLL")]
        public static extern void TrackLoginSync(string code);

        [DllImport("FeaturesBridge.DLL")]
        public static extern void TrackPayrollGenericEvent(string message);

        /// <summary>
        /// strlen is the capacity of the buffer passed in; getPrimaryContactInfo passes 2048 for
        /// both.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        public static extern void getPrimaryContactDetails(StringBuilder str, int strlen);
	
        [DllImport("FeaturesBridge.DLL")]
        public static extern void getPayrollSubEndDate(StringBuilder str);
    }
}

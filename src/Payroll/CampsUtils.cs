/*
 * Builds the CAMPS page URL. It takes the service URL from CampsHelpMenuPlugin and overwrites its
 * src and payrollLK query values with the ones held in the shared PayPerEmployeeContext singleton.
 */
using System;
using System.Security.Cryptography;
using System.Web;

using QuickBooks.AppShell.Plugins.Common;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using ROAHelper.Model;
using ROAHelper.Utils;

using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;
using Newtonsoft.Json;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    class CampsUtils
    {
        private const string SRC_PARAM = "src";
        private const string PAYROLL_LK_PARAM = "payrollLK";

        public String GetCampsUrl()
        {
            // This lookup sits outside the try, so a failure here reaches the caller;
            // PayPerEEBridgeBase.getCampsURL catches it and returns an empty string.
            String campsURL = QuickBooks.AppShell.Plugins.CampsHelpMenu.CampsHelpMenuPlugin.GetCampsServiceURL();
            String errorMessage = "";
            try
            {
                // append necessary query params
                UriBuilder uriBuilder = new UriBuilder(campsURL);
                // ParseQueryString keeps the existing keys, and the two assignments below replace
                // keys of the same name or add them. For example, "a=1&src=old" with source "menu"
                // and key "K1" becomes "a=1&src=menu&payrollLK=K1".
                var query = HttpUtility.ParseQueryString(uriBuilder.Query);
                query[SRC_PARAM] = PayPerEmployeeContext.Instance.getSource();
                query[PAYROLL_LK_PARAM] = PayPerEmployeeContext.Instance.getPayrollLK();
                uriBuilder.Query = query.ToString();
                campsURL = uriBuilder.Uri.AbsoluteUri;
            }
            catch (Exception ex)
            {
                // If the URL could not be parsed or rebuilt, campsURL still holds the unmodified
                // service URL, and that is what is returned.
                errorMessage = ex.Message;
                TraceMessage.Error("CampsUtils:: GetCampsUrl: Exception occured. Value = " + errorMessage);
            }

            return campsURL;
        }
    }
}

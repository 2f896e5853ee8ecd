/*
 * Supplies the methods shared by the four PayPerEE bridge objects that page script can reach, on
 * top of the inherited subscription-info members. getCampsURL, getSubsEndDate and getCompanyName
 * catch and trace any exception and return a fallback string. logToSplunk passes its message
 * straight to the native tracker with no handling.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;

using QuickBooks.AppShell.Plugins.Common;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using ROAHelper.Model;
using ROAHelper.Utils;

using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;
using System.Linq;
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.CampsHelpMenu;

namespace QuickBooks.AppShell.Plugins.Payroll
{   
    class PayPerEEBridgeBase : QBNativeBridge.DataAccess.PayrollSubscriptionInfo
    {
        public string getCampsURL()
        {
            string campsURL = String.Empty;
            try
            {
                // get camps url
                CampsUtils campsUtils = new CampsUtils();
                // Returns an empty string if CampsUtils throws, for example when the service URL
                // lookup itself fails.
                campsURL = campsUtils.GetCampsUrl();
            }
            catch (Exception e)
            {
                string errorMessage = e.Message;
                TraceMessage.Error("PPE:: getCampsURL Exception occurred. Value = " + errorMessage);
            }

            return campsURL;
        }

        public String getSubsEndDate()
        {
            StringBuilder str = new StringBuilder();
            try
            {
                // The native call writes the date into str in place; nothing is returned through
                // the method result.
                FEATURESBRIDGE.getPayrollSubEndDate(str);
            }
            catch (Exception e)
            {
                String errorMessage = e.Message;
                TraceMessage.Error("PPE:: getSubsEndDate Exception occurred. Value=" + errorMessage);
                // On any failure, such as the native DLL failing to load, the page receives the
                // word "soon" in place of a date.
                str.Clear().Append("soon");
            }
            return str.ToString();
        }

        public void logToSplunk(String message)
        {
            // There is no try/catch here, so a failure in the native call reaches the script
            // caller.
            FEATURESBRIDGE.TrackPayrollGenericEvent(message);
        }

        public String getCompanyName()
        {
            String cname = String.Empty;
            try
            {
                ProxyToQb qbProxy = new ProxyToQb();
                // cname stays empty if creating the proxy or reading the name throws.
                cname = qbProxy.GetCompanyName();
            }
            catch (Exception e)
            {
                String errorMessage = e.Message;
                TraceMessage.Error("PPE:: getCompanyName Exception occurred. Value=" + errorMessage);
            }
            return cname;
        }
    }
}

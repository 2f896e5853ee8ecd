/*
 * Tracks whether an OAuth2 header can be built for the current user, and reads the active SKU;
 * both go through ProxyToQb. CheckAllreadyLoggedIn sets IsHydrateUrl from the header check, and
 * callers read the flag afterwards.
 */
using System;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using System.Net;
using ROAHelper.Utils;
using ROAHelper.Model;

namespace QuickBooks.AppShell.Plugins.PlusMigration
{
    class PlusMigrationFetchAccountDetails
    {
        private bool isHydrateUrl;

        public bool IsHydrateUrl
        {
            get { return isHydrateUrl; }
            set { isHydrateUrl = value; }
        }

        private const int HTTWEBREQUEST_TIMEOUT = 120000;

        ProxyToQb proxyToQb = new ProxyToQb();

        public WebHeaderCollection GetAuthorizationHeader()
        {
            IUSOptions options = new IUSOptions(proxyToQb.GetIUSUserId(), false, null);
            return IUSHelper.GetOAuth2Header(options);
        }

        /// <summary>
        /// A non-null header from IUSHelper sets the flag to true and a null one sets it to false.
        /// Exceptions from building the header reach the caller.
        /// </summary>
        public void CheckAllreadyLoggedIn()
        {
            if (GetAuthorizationHeader() != null)
            {
                IsHydrateUrl = true;
            }
            else
            {
                IsHydrateUrl = false;
            }
        }

        public String GetQBFlavor()
        {
            try
            {
                return proxyToQb.GetActiveSku();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PlusMigrationBizLogic:: Exception in retrieveing QBFlavor " + ex.Message);
            }
            return "";
        }
    }
}

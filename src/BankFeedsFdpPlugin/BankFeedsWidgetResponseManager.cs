using System.Collections.Generic;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    /// <summary>What the bank-feeds widgets hand back, kept per widget number (FdpWidgetType).</summary>
    public class BankFeedsWidgetResponseManager
    {
        public static BankFeedsWidgetResponseManager GetInstance { get; } = new BankFeedsWidgetResponseManager();

        internal readonly Dictionary<int, string> connectionResponses = new Dictionary<int, string>();
        internal readonly Dictionary<int, string> externalBrowserProviderIds = new Dictionary<int, string>();

        public void SetWidgetConnectionResponse(int widget, string jsonResponse)
        {
            connectionResponses[widget] = jsonResponse;
        }

        public void SetExtenalBrowserProviderId(int widget, string providerId)
        {
            externalBrowserProviderIds[widget] = providerId;
        }
    }
}

// Stand-in for the host's Web Connector bridge: the channel to the Web Connector 3.0 app, here an in-memory Web
// Connector that keeps the WSS connections and app subscriptions it is asked for. Every request is recorded.
namespace Intuit.QBDT.WebconnectorBridge.Communication
{
    using System.Collections.Generic;
    using Intuit.QBDT.WebconnectorBridge.BusinessModel.LocalService;
    using StandIns;

    public partial class WebConnectorCommunicator
    {
        private static readonly WebConnectorCommunicator instance = new WebConnectorCommunicator();

        private readonly object sync = new object();
        private bool channelOpen;
        /// <summary>realm id → company file and account id of its WSS connection</summary>
        private readonly Dictionary<string, string[]> connections = new Dictionary<string, string[]>();
        /// <summary>realm id + "/" + app id → app name</summary>
        private readonly Dictionary<string, string> subscriptions = new Dictionary<string, string>();

        public static WebConnectorCommunicator getInstance()
        {
            return instance;
        }

        /// <summary>Starts the Web Connector and opens the channel to it; it fails when [WebConnector] LaunchFails is set.</summary>
        public bool OpenAppAndCreateCommunicationChannel()
        {
            StandIn.Record("WebConnector", "OpenAppAndCreateCommunicationChannel");
            lock (sync)
            {
                channelOpen = !StandIn.Flag("WebConnector", "LaunchFails");
                return channelOpen;
            }
        }

        public bool CreateWssConnection(string realmId, string companyFilePath, string accountId)
        {
            StandIn.Record("WebConnector", "CreateWssConnection " + realmId + " " + companyFilePath + " " + accountId);
            lock (sync)
            {
                if (!channelOpen || string.IsNullOrEmpty(realmId) || string.IsNullOrEmpty(companyFilePath) || string.IsNullOrEmpty(accountId))
                {
                    return false;
                }
                connections[realmId] = new[] { companyFilePath, accountId };
                return true;
            }
        }

        public ServiceResponse SubscribeApp(string realmId, string appId, string appName, string wssUid)
        {
            StandIn.Record("WebConnector", "SubscribeApp " + realmId + " " + appId + " " + appName + " " + wssUid);
            lock (sync)
            {
                if (!channelOpen || !connections.ContainsKey(realmId))
                {
                    return Answer(ResponseStatusCodes.General_GenericError, "No WSS connection for realm " + realmId);
                }
                subscriptions[realmId + "/" + appId] = appName;
                return Answer(ResponseStatusCodes.Success, "Subscribed " + appName);
            }
        }

        public ServiceResponse ReconnectWssConnection(string realmId, string accountId, string appId, string companyFilePath, string appName)
        {
            StandIn.Record("WebConnector", "ReconnectWssConnection " + realmId + " " + accountId + " " + appId + " " + companyFilePath + " " + appName);
            lock (sync)
            {
                if (!channelOpen || !subscriptions.ContainsKey(realmId + "/" + appId))
                {
                    return Answer(ResponseStatusCodes.General_GenericError, "App " + appId + " is not subscribed for realm " + realmId);
                }
                connections[realmId] = new[] { companyFilePath, accountId };
                return Answer(ResponseStatusCodes.Success, "Reconnected " + appName);
            }
        }

        /// <summary>Moves an app's subscription from another machine to this one, over a new WSS connection.</summary>
        public ServiceResponse TransferAppRequest(string realmId, string companyFilePath, string accountId, string appId, string appName)
        {
            StandIn.Record("WebConnector", "TransferAppRequest " + realmId + " " + companyFilePath + " " + accountId + " " + appId + " " + appName);
            lock (sync)
            {
                if (!channelOpen)
                {
                    return Answer(ResponseStatusCodes.General_GenericError, "No channel to the Web Connector");
                }
                connections[realmId] = new[] { companyFilePath, accountId };
                subscriptions[realmId + "/" + appId] = appName;
                return Answer(ResponseStatusCodes.Success, "Transferred " + appName);
            }
        }

        private static ServiceResponse Answer(ResponseStatusCodes statusCode, string message)
        {
            return new ServiceResponse { StatusCode = statusCode, Message = message };
        }
    }
}

using MultiEntity.Managed.DataModel;
using MultiEntity.Managed.QueryHelper;
using System.Collections.Generic;

namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    /// <summary>
    /// One tab's handling of the FDP documents: the request types it reads, its Sybase list, and the documents it
    /// sends and processes
    /// </summary>
    internal interface IFDPDataProcessor
    {
        List<RequestType> GetRequestList();

        string GetSybaseDataInJson(ref int status, ref int warningStatus, int period, string browserInstanceId = "");

        bool ProcessData(FDPQueryHelper fdpQueryHelper, FileData response, ref List<FileAttributes> fileIdsToDelete, ref List<FileData> approvalRequestList, ref WarningStatusCode warningStatusCode, string browserInstanceId, HashSet<string> fdpResponsePartnerRealmId = null, HashSet<string> fdpRequestPartnerRealmId = null);

        void sendResponseToService(ref GenericResponse res, string currRealmId, string partnerRealmId, string fileId, RequestStatus status, double unixTimeStamp, bool bContinue, bool bDeleteCreateFile, int txnId = -1, string requestId = "", string browserInstanceId = "");

        GenericResponse sendRequestToService(string currRealmId, string partnerRealmId, int type, string companyName);
    }
}

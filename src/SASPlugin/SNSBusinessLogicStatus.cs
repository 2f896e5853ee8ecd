/*
 * Builds the JSON string for a business-logic status message, copying the caller's status,
 * description and code through unchanged.
 */
using Newtonsoft.Json;

namespace QuickBooks.AppShell.Plugins.SASPlugin
{
    public class SNSBusinessLogicStatusMsg
    {
        /// <summary>
        /// Uses the same wrapper key as the error message, so readers tell the two apart by Status
        /// and StatusCode versus Success and ErrorCode.
        /// </summary>
        [JsonProperty("SNSBusinessLogicResponse")]
        public SNSBusinessStatusData SNSBusinessStatusData { get; set; }
    }
    public class SNSBusinessStatusData
    {
        [JsonProperty("Status")]
        public string Status { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }
        [JsonProperty("StatusCode")]
        public string StatusCode { get; set; }
    }

    public class SNSBusinessLogicStatus
    {
        public static string getSNSBusinessLogicStatusMsg
            (string status, string desc , string statusCode) 
        {
            var SNSBusinessLogicStatusMsgobj = 
                new SNSBusinessLogicStatusMsg();
            SNSBusinessLogicStatusMsgobj.SNSBusinessStatusData 
                = new SNSBusinessStatusData();
            SNSBusinessLogicStatusMsgobj.SNSBusinessStatusData.Status 
                = status;
            SNSBusinessLogicStatusMsgobj.SNSBusinessStatusData.Description 
                = desc;
            SNSBusinessLogicStatusMsgobj.SNSBusinessStatusData.StatusCode 
                = statusCode;
            // Serialized with default Json.NET settings, so a null argument appears as a JSON null
            // rather than being left out.
            return JsonConvert.SerializeObject(SNSBusinessLogicStatusMsgobj);
        }
    }
}

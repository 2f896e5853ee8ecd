/*
 * Builds the JSON string for a failed business-logic response. The description and numeric error
 * code are nested under a "SNSBusinessLogicResponse" object whose Success is fixed.
 */
using Newtonsoft.Json;

namespace QuickBooks.AppShell.Plugins.SASPlugin
{
    public class SNSBusinessLogicErrorMsg
    {
        [JsonProperty("SNSBusinessLogicResponse")]
        public SNSBusinessErrorData SNSBusinessErrorData { get; set; }
    }

    public class SNSBusinessErrorData
    {
        /// <summary>
        /// Getter only, so every serialized instance reports "Failed" and callers cannot change it.
        /// </summary>
        [JsonProperty("Success")]
        public string Success { get { return "Failed"; } }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("ErrorCode")]
        public string ErrorCode { get; set; }
    }

    public class SNSBusinessLogicError
    {
        public static string getSNSBusinessLogicErrorMsg
            (string errordDesc,SNSBusinessLogicErrorCode errorCode)
        {
            var SNSBusinessLogicErrorMsgobj = new SNSBusinessLogicErrorMsg();
            SNSBusinessLogicErrorMsgobj.SNSBusinessErrorData =new SNSBusinessErrorData();
            SNSBusinessLogicErrorMsgobj.SNSBusinessErrorData.Description = errordDesc;
            // The enum is written as its integer value in text, so a member with value 5 gives
            // "5", not its name.
            SNSBusinessLogicErrorMsgobj.SNSBusinessErrorData.ErrorCode =
                ((int)errorCode).ToString();
            return JsonConvert.SerializeObject(SNSBusinessLogicErrorMsgobj);
        }
    }
}

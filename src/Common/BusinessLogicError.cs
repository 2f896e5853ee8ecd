using Newtonsoft.Json;

namespace QuickBooks.AppShell.Plugins.Common
{
    public class BusinessLogicErrorMsg
    {
        [JsonProperty("BusinessLogicResponse")]
        public BusinessErrorData BusinessErrorData { get; set; }
    }

    public class BusinessErrorData
    {
        [JsonProperty("Success")]
        public string Success { get { return "Failed"; } }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("ErrorCode")]
        public string ErrorCode { get; set; }
    }

    public class BusinessLogicError
    {
        public static string getBusinessLogicErrorMsg(string errorDesc, BusinessLogicErrorCode errorCode)
        {
            var businessLogicErrorMsg = new BusinessLogicErrorMsg();
            businessLogicErrorMsg.BusinessErrorData = new BusinessErrorData();
            businessLogicErrorMsg.BusinessErrorData.Description = errorDesc;
            businessLogicErrorMsg.BusinessErrorData.ErrorCode = ((int)errorCode).ToString();
            return JsonConvert.SerializeObject(businessLogicErrorMsg);
        }
    }
}

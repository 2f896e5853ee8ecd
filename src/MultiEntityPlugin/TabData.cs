using Newtonsoft.Json;
using MultiEntity.Managed.DataModel;

namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    internal class TabData
    {
        [JsonProperty("sybaseListInJSON")]
        public string SybaseListInJSON { get; set; } = string.Empty;

        [JsonProperty("statusCodeSybaseListInJSON")]
        public StatusCode StatusCodeSybaseListInJSON { get; set; } = StatusCode.Success;

        [JsonProperty("warningStatusCodeSybaseInJSON")]
        public WarningStatusCode WarningStatusCodeSybaseInJSON { get; set; }


        [JsonProperty("fDPListInJSON")] 
        public string FDPListInJSON
        {
            get;
            set;
        } = "[]";

        [JsonProperty("statusCodeFDPListInJSON")]
        public StatusCode StatusCodeFDPListInJSON { get; set; } = StatusCode.Success;

        [JsonProperty("warningStatusCodeFDPInJSON")]
        public WarningStatusCode WarningStatusCodeFDPInJSON { get; set; }

    }
}

/*
 * Shape of the JSON payload OnTabLoad returns for a tab, with keys named by JSonConstants. It
 * holds two lists, each already serialized to a JSON string, with a status and warning code for
 * each. An untouched instance reports Success for both lists, an empty string for the first list
 * and an empty JSON array for the FDP list.
 */
using Newtonsoft.Json;
using MultiEntity.Managed.DataModel;

namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    internal class TabData
    {
        [JsonProperty(JSonConstants.SybaseListInJSON)]
        public string SybaseListInJSON { get; set; } = string.Empty;

        [JsonProperty(JSonConstants.StatusCodeSybaseListInJSON)]
        public StatusCode StatusCodeSybaseListInJSON { get; set; } = StatusCode.Success;

        [JsonProperty(JSonConstants.WarningStatusCodeSybaseInJSON)]
        public WarningStatusCode WarningStatusCodeSybaseInJSON { get; set; }


        [JsonProperty(JSonConstants.FDPListInJSON)] 
        public string FDPListInJSON
        {
            get;
            set;
        } = "[]";

        [JsonProperty(JSonConstants.StatusCodeFDPListInJSON)]
        public StatusCode StatusCodeFDPListInJSON { get; set; } = StatusCode.Success;

        [JsonProperty(JSonConstants.WarningStatusCodeFDPInJSON)]
        public WarningStatusCode WarningStatusCodeFDPInJSON { get; set; }

    }
}

/*
 * Shapes approval event-trail JSON for Newtonsoft: each EventTrail maps one JSON record, and
 * EventTrailRootData holds the records under EventTrailData.
 */
using Newtonsoft.Json;

namespace QuickBooks.AppShell.Plugins.TaskManagerPlugin
{
    public class EventTrail
    {
        [JsonProperty("Comments")]
        public string Comments { get; set; }

        [JsonProperty("TimeStamp")]
        public string TimeStamp { get; set; }

        [JsonProperty("UserName")]
        public string UserName { get; set; }

        /// <summary>
        /// This property is serialized and read as "Action".
        /// </summary>
        [JsonProperty("Action")]
        public string Action_taken { get; set; }
    }

    public class EventTrailRootData
    {
        public EventTrail[] EventTrailData { get; set; }
    }
}

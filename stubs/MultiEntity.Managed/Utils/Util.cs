// Stand-in for the host's multi-entity library (MultiEntity.Managed): its JSON helpers.
namespace MultiEntity.Managed.Utils
{
    using Newtonsoft.Json;

    public static partial class Util
    {
        public static string SerializeJSON<T>(T value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>The object the JSON text describes; the type's default when the text is empty or not such JSON.</summary>
        public static T DeserializeJSON<T>(string json)
        {
            try
            {
                return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }
}

/*
 * Newtonsoft JSON helpers for the type fixed by the generic argument; serializing uses default
 * settings.
 */
using Newtonsoft.Json;

namespace MelviNex.Models
{
    internal class SerializeJson<T>
    {
        public static string SerializeJsonData(T dataLicense)
        {
            return JsonConvert.SerializeObject(dataLicense);
        }

        public static T DeserializeJsonData(string contentResponse)
        {
            // PreserveReferencesHandling.Objects lets $id and $ref entries in the input be
            // resolved into shared object references rather than separate copies.
            return JsonConvert.DeserializeObject<T>(contentResponse, new JsonSerializerSettings()
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects
            });
        }
    }
}

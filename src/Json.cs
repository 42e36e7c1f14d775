/*
 * Converts objects to and from JSON strings with Newtonsoft.Json; deserializing uses one shared,
 * lazily built settings object, while serializing uses the library defaults.
 */
using Newtonsoft.Json;

namespace RentaTia
{
    public class Json
    {
        static JsonSerializerSettings settings;
        public static string Serialize<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    
        
    
        public static T Deserialize<T>(string s)
        {
            return JsonConvert.DeserializeObject<T>(s, GetSettings());
        }
        
        /// <summary>
        /// The first call builds and caches the settings. With them, unknown JSON properties are
        /// skipped instead of throwing, and null JSON values leave members unset.
        /// </summary>
        static JsonSerializerSettings GetSettings() {
            if (settings != null) {
               return settings; 
            }
            settings = new JsonSerializerSettings {
                              MissingMemberHandling =
                                  MissingMemberHandling
                                      .Ignore,
                              NullValueHandling =
                                  NullValueHandling
                                      .Ignore
                          };
            return settings;
        }
    }    
}

/*
 * Converts between objects and JSON text or UTF-8 bytes with Json.NET, ignoring null values in
 * both directions. Any failure becomes default(T) or null instead of an exception.
 */
using Newtonsoft.Json;
using System.Text;

namespace Shared.BaseClass
{
    public class JsonSerializer
    {
        private const string TAG = "JsonSerializer";
        public static T ReadToObject<T>(byte[] data)
        {
            // data must not be null, because its Length is read here, outside the guarded
            // overload.
            return ReadToObject<T>(Encoding.UTF8.GetString(data, 0, data.Length));
        }

        public static T ReadToObject<T>(string jsonString)
        {
            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings();
                // When reading, JSON nulls leave the target member untouched; when writing,
                // members that are null are left out.
                settings.NullValueHandling = NullValueHandling.Ignore;
                T response = JsonConvert.DeserializeObject<T>(jsonString, settings);
                return response;
            }
            catch (System.Exception)
            {
                return default(T);
            }
        }

        public static string WriteFromObject<T>(T message)
        {
            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.NullValueHandling = NullValueHandling.Ignore;
                var json = JsonConvert.SerializeObject(message, settings);
                if(json.Contains("\n"))
                {
                    // Removes raw newlines so the result is always a single line.
                    json = json.Replace("\n",string.Empty);
                }
                return json;

            }
            catch (System.Exception)
            {
                return null;
            }
        }    
    }
}

/*
 * Gets the device position and turns coordinates into a readable address through an online
 * reverse-geocoding service. The service is chosen on each call from the home region: Baidu for
 * China, Google elsewhere. The choice is stored in a static mode field that the same call reads
 * again when parsing the response. Replies from both services are read into GeoBasicModel, and
 * every failure path returns null.
 */
using System.Globalization;
using System.Threading.Tasks;
using Windows.Devices.Geolocation;
using Windows.Globalization;
using Windows.Web.Http;
using Shared.BaseClass;
using Shared.Utilities;

namespace Shared.BaseClass
{
    public class GeoCodeHelper
    {
        private const string TAG = "GeoCodeHelper";
        private const string GoogleUrl = "http://maps.googleapis.com/maps/api/geocode/json?latlng={0}&language=EN&sensor=true";
        private const string BaiduUrl = "http://api.map.baidu.com/geocoder/v2/?ak=YOUR_BAIDU_API_KEY&callback=renderReverse&location={0}&output=json&pois=1 ";
        private static GeoModeEnum _geoMode;

        /// <summary>
        /// Returns the position only when the locator reports Ready after the request. Any other
        /// status, or an exception, gives null.
        /// </summary>
        public static async Task<Geoposition> GetGeopostion()
        {
            Geolocator gl = new Geolocator();
            try
            {
                var gp = await gl.GetGeopositionAsync();
                Logger.I(TAG, "Geolocator.LocationStatus is {0}...", gl.LocationStatus.ToString());
                return gl.LocationStatus == PositionStatus.Ready ? gp : null;
            }
            catch
            {
                return null;
            }
        }

        public static async Task<string> GetGeoFormattedAddress(BasicGeoposition position)
        {
            string apiUrl = string.Empty;
            GeographicRegion region = new GeographicRegion();
            if (region.Code.ToLower().Equals("cn"))
            {
                _geoMode = GeoModeEnum.Baidu;
            }
            else
            {
                _geoMode = GeoModeEnum.Google;
            }
            if (GeoModeEnum.None == _geoMode)
            {
                return null;
            }
            else if (GeoModeEnum.Baidu == _geoMode)
            {
                // The invariant culture keeps the decimal point a dot whatever the phone's
                // language, giving for example "31.23,121.47".
                apiUrl = string.Format(BaiduUrl, string.Format(CultureInfo.InvariantCulture, "{0},{1}", position.Latitude, position.Longitude));
            }
            else
            {
                apiUrl = string.Format(GoogleUrl, string.Format(CultureInfo.InvariantCulture, "{0},{1}", position.Latitude, position.Longitude));
            }

            using HttpClient httpClient = new HttpClient();
            try
            {
                using HttpResponseMessage response = await httpClient.GetAsync(new System.Uri(apiUrl));
                // Only a plain 200 response is parsed; any other status returns null.
                if (response.IsSuccessStatusCode && response.StatusCode == Windows.Web.Http.HttpStatusCode.Ok)
                {
                    string placesResponse = response.Content.ToString();
                    if (GeoModeEnum.Baidu == _geoMode)
                    {
                        // Baidu wraps the JSON in a callback. Dropping the last character removes
                        // the closing parenthesis and the Replace removes the prefix, so
                        // renderReverse&&renderReverse({...}) becomes {...}.
                        placesResponse = placesResponse.Substring(0, placesResponse.Length - 1).Replace("renderReverse&&renderReverse(", "");
                    }
                    GeoBasicModel basicModel = JsonSerializer.ReadToObject<GeoBasicModel>(placesResponse);
                    if (null == basicModel)
                    {
                        return null;
                    }
                    // Baidu fills the single result object and Google fills the results list. A
                    // missing or empty list makes results[0] throw, and the catch below logs that
                    // and returns null.
                    if (basicModel.result != null)
                    {
                        return basicModel.result.formatted_address;
                    }
                    else
                    {
                        return basicModel.results[0].formatted_address;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (System.Exception ex)
            {
                Logger.E(TAG, ex.Message);
                return null;
            }
        }
    }
}

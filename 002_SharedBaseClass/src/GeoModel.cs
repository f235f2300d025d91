/*
 * Describes the reverse-geocoding replies: Baidu returns one result object and Google returns a
 * results array, each carrying formatted_address. The DataMember attributes let Json.NET fill the
 * private setters.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Shared.BaseClass
{
    [DataContract]
    public class GeoBasicModel : JsonSerializer
    {
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public BaiduGeoModel result { get; private set; }

        /// <summary>
        /// Only the first entry is read.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public List<GoogleGeoModel> results { get; private set; }
    }

    [DataContract]
    public class BaiduGeoModel
    {
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string formatted_address { get; set; }
    }

    [DataContract]
    public class GoogleGeoModel
    {
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string formatted_address { get; set; }
    }
}

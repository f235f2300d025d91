/*
 * Describes a list of promoted apps and two date strings as a data contract, so a serializer maps
 * JSON onto the public fields of PopularizeInfo and PopularizeItem. Each item exposes its fields
 * through read-only properties and adds two properties for thumbnail state that are kept outside
 * the contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Shared.BaseClass;

namespace ObtaTia.Model
{
    [DataContract]
    public class PopularizeInfo : JsonSerializer
    {
        /// <summary>
        /// EmitDefaultValue false means a null list or null date string is left out when
        /// serializing, not written as null.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public List<PopularizeItem> Apps;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string ExpiredDate;

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string PopularizeDate;
    }

    [DataContract]
    public class PopularizeItem
    {
        [DataMember(EmitDefaultValue = false)]
        public string id;
        [DataMember(EmitDefaultValue = false)]
        public string name;
        [DataMember(EmitDefaultValue = false)]
        public string desc;
        /// <summary>
        /// On value types EmitDefaultValue false omits a review of 0 or a rank of 0.0 from the
        /// output, so a zero value and a missing value look the same there.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int review;
        [DataMember(EmitDefaultValue = false)]
        public double rank;
        [DataMember(EmitDefaultValue = false)]
        public string uri;
        [DataMember(EmitDefaultValue = false)]
        public string storetype;
        [DataMember(EmitDefaultValue = false)]
        public string storekind;

        public PopularizeItem()
        {
            Thumbnail = string.Empty;
            ThumbnailDownloaded = false;
        }

        public string Id { get { return this.id; } }
        public string Name { get { return this.name; } }
        public string Desc { get { return this.desc; } }
        public int Review { get { return this.review; } }
        public double Rank { get { return this.rank; } }
        public string Uri { get { return this.uri; } }
        public string StoreType { get { return this.storetype; } }
        public string StoreKind { get { return this.storekind; } }


        /// <summary>
        /// Thumbnail and ThumbnailDownloaded carry no DataMember, so they are never read from or
        /// written to the contract.
        /// </summary>
        public string Thumbnail { get; set; }
        public bool ThumbnailDownloaded { get; set; }
    }
}

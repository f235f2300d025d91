/*
 * Data contract for one wallpaper entry, with every member optional. PreviewImagePath returns
 * preview as it is, while ImagePath prefers img and falls back to preview.
 */
using System;
using System.Runtime.Serialization;

namespace MediaWall.Models
{
    [DataContract]
    public class WallpaperModel
    {
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string id;

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string wp;

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string preview;

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string img;

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string desc;

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
        public long atime;

        public string PreviewImagePath
        {
            get
            {
                return preview;
            }
        }

        public string ImagePath
        {
            get
            {
                // An img that is null, empty or only whitespace counts as missing, so the result
                // is still null when preview is also absent.
                if (img != null && img.Trim() != string.Empty)
                {
                    return img;
                }

                return preview;
            }
        }

    }
}

/*
 * Reply payload with the wallpaper and category lists; either stays null when the reply omits it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MediaWall.Models
{
	[DataContract]
    public class ResModel
	{
		[DataMember(IsRequired = false, EmitDefaultValue = false)]
        public List<WallpaperModel> wallpaper;

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
        public List<CategoryModel> category;
	}
}

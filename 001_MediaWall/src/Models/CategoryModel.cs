/*
 * Data contract for one category entry, reached through ResModel.category. Every member is
 * optional and is left out on write when it holds its default value. DisplayName and CoverPath
 * expose name and cover as they are.
 */
using System.Runtime.Serialization;

namespace MediaWall.Models
{
	[DataContract]
    public class CategoryModel
	{
		[DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string id;

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public string name;

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public string rname;

		/// <summary>
		/// count and atime are long and stay 0 when the reply omits them.
		/// </summary>
		[DataMember(IsRequired = false, EmitDefaultValue = false)]		
		public long count;

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public string cover;

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public int rank;

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
        public long atime;

		public string DisplayName
		{
			get
			{
				return name;
			}
		}

		public string CoverPath
		{
			get
			{
				return cover;
			}
		}         

	}
}

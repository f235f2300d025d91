/*
 * Top-level reply envelope holding msg and the res payload that RequestHelper unwraps.
 */
using Shared.BaseClass;
using System.Runtime.Serialization;

namespace MediaWall.Models
{
	public class CommonModel : Shared.BaseClass.JsonSerializer
	{
		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public string msg;

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
        public ResModel res;
	}
}

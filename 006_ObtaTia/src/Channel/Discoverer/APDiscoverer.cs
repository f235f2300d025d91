/*
 * Discovers a single peer reached through a hotspot: the constructor resolves the user from the
 * hotspot details, Start connects to that user, and Stop disconnects it. No UDP messager is
 * involved, so Broadcaster always returns null.
 */
using Shared.BaseClass;

using Shared.Utilities;
using Shared.Utilities.Network;
using ObtaTia.Channel.Messager;
using ObtaTia.Managements;
using ObtaTia.Model;

namespace ObtaTia.Channel.Discoverer
{
	public class APDiscoverer : IDiscoverer
	{
		#region 私有字段和变量

		// 发现用户对象
		private UserModel user = null;

		#endregion

		#region 构造方法

		/// <summary>
		/// 基于连接热点的通道
		/// </summary>
		/// <param name="hotspotInfo"></param>
		public APDiscoverer(HotspotInfo hotspotInfo)
		{
			user = UserManagement.UserFound(hotspotInfo);
		}

		#endregion

		#region 公共方法

		public void Start(PresenceStatusModeEnum rsType)
		{
			if (user != null)
			{
				user.ConnectTo();
			}
		}

		public void Stop()
		{
			if (user != null)
			{
                user.Disconnect();
				// Clearing the user makes any later Start or Stop call do nothing.
				user = null;
			}

		}

		#endregion

		#region IDiscoverer 属性
		public UDPMessager Broadcaster
		{
			get
			{
				return null;
			}
			private set
			{
			}
		}
		#endregion
	}
}

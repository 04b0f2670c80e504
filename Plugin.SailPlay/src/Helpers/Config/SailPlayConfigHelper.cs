/*
 * Maps the plugin settings onto a SailPlayConfig, converting the pin code and both store
 * department values to strings and copying the server unchanged.
 */
using Plugin.SailPlay.App.Interfaces;
using Clients.SailPlay.Models;

namespace Plugin.SailPlay.App.Helpers.Config
{
	static class SailPlayConfigHelper
	{
		public static SailPlayConfig ToSailPlayConfig(this IPluginConfig config)
		{
			return new SailPlayConfig
			{
				PinCode = config.PinCode.ToString(),
				Server = config.SailPlayServer,
				StoreDepartmentId = config.StoreDepartmentId.ToString(),
				StoreDepartmentKey = config.StoreDepartmentKey.ToString()
			};
		}
	}
}

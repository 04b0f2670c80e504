/*
 * A connection entry deserialized from JSON, either from the embedded list or from the
 * configs-directory file, and matched to a terminals group by TerminalId.
 */
using Newtonsoft.Json;
using System;

namespace Plugin.SailPlay.App.Helpers.CyvorixAuthorization.Models
{
	public class CyvorixClientData
    {
		[JsonProperty]
		public string AccessToken { get; set; }

		[JsonProperty]
		public string ApiUrl { get; set; }

		[JsonProperty]
		public Guid TerminalId { get; set; }
	}
}

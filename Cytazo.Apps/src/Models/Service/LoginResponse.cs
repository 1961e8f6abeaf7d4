using Cytazo.Apps.Service.Contracts;

namespace Cytazo.Apps.Models.Service
{
	/// <summary>
	/// The token endpoint's answer; on failure error and error_description are set.
	/// </summary>
	public class LoginResponse
	{
		public string access_token { get; set; }

		public string userName { get; set; }

		public string userId { get; set; }

		public string error { get; set; }

		public string error_description { get; set; }

		public StatusCode StatusCode { get; set; }
	}
}

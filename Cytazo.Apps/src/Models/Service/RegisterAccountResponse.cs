using Cytazo.Apps.Service.Contracts;

namespace Cytazo.Apps.Models.Service
{
	/// <summary>
	/// Register's answer; on failure the messages per field.
	/// </summary>
	public class RegisterAccountResponse
	{
		public string Message { get; set; }

		public string[] Email { get; set; }

		public string[] Password { get; set; }

		public string[] ConfirmPassword { get; set; }

		public StatusCode StatusCode { get; set; }
	}
}

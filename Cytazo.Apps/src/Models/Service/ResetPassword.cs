/*
 * Request body holding the email whose password is reset.
 */
namespace Cytazo.Apps.Models.Service
{
	public class ResetPassword
	{
		public string Email { get; set; }
	}
}

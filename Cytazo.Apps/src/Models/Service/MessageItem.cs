namespace Cytazo.Apps.Models.Service
{
	/// <summary>
	/// Sender type of the "RegisterPush" message.
	/// </summary>
	public class MessageItem
	{
	}
}

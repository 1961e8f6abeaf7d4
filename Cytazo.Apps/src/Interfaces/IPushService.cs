/*
 * Push registration by tags, with a ReceivedNotification event that carries the message text.
 */
namespace Cytazo.Apps.Interfaces
{
	public delegate void ReceivedNotification(string message);

	public interface IPushService
	{
		event ReceivedNotification ReceivedNotification;

		void ProcessNotifications();

		void Register(string[] tags);

		void Unregister();
	}
}

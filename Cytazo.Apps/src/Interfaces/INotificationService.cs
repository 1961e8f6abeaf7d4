/*
 * Shows a local notification with a title and a message.
 */
namespace Cytazo.Apps.Interfaces
{
	public interface INotificationService
	{
		void LocalNotification(string title, string message);
	}
}

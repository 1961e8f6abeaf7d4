/*
 * Registers a notification service whose LocalNotification returns without using its title or
 * message.
 */
using Cytazo.Apps.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Cytazo.Apps.Droid.Providers.NotificationService))]
namespace Cytazo.Apps.Droid.Providers
{
    public class NotificationService : INotificationService
    {
        public void LocalNotification(string title, string message)
        {
        }
    }
}

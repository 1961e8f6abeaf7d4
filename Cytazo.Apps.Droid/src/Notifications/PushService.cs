/*
 * Exposes PushService to shared code through the Xamarin.Forms DependencyService as the Android
 * implementation of IPushService, with its notification event and its register, unregister and
 * processing members.
 */
using Cytazo.Apps.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Cytazo.Apps.Droid.Notifications.PushService))]
namespace Cytazo.Apps.Droid.Notifications
{
    public class PushService : IPushService
    {
        public event ReceivedNotification ReceivedNotification;

        public PushService()
        {

        }

        public void ProcessNotifications()
        {
            
        }

        public void Register(string[] tags)
        {
           
        }

        public void Unregister()
        {
        }
    }

 

}

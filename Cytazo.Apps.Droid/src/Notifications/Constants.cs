/*
 * Holds the GCM sender id, the hub listen connection string and the hub name that the push
 * receiver and PushHandlerService read when registering.
 */
namespace Cytazo.Apps.Droid.Notifications
{
    public static class Constants
    {
         public static string SenderId = "YOUR_GCM_SENDER_ID";
         public static string ListenConnectionString = "Endpoint=sb://your-namespace.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_SHARED_ACCESS_KEY";
         public static string NotificationhubName = "pushHub";
    }
}

using Android.App;
using Android.Content;
using Android.Util;
using Constants = Cytazo.Apps.Droid.Notifications.Constants;

namespace Cytazo.Apps.Droid.Notifications
{
    /// <summary>
    /// Only senders holding the c2dm SEND permission can deliver to this receiver. Each filter is
    /// scoped to this package so that other apps' GCM traffic is never routed here.
    /// </summary>
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    //Gets Called by the Google Play Services
    [IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new[] { "@PACKAGE_NAME@" })]
    //Gets Called after PushHandlers Tokenrefresh finished got new Token
    [IntentFilter(new[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new[] { "@PACKAGE_NAME@" })]
    //Gets Called after a PayLoad Retry from Google Play Service
    [IntentFilter(new[] { "com.google.android.gcm.intent.RETRY" }, Categories = new[] { "@PACKAGE_NAME@" })]
    public class MyBroadcastReceiver : Gcm.GcmBroadcastReceiverBase<PushHandlerService>
    {
        #region Constants

        public const string TAG = "MyBroadcastReceiver-GCM";
        // The sender ID list must match the one that PushHandlerService passes to its base class,
        // or registration and messages will not line up.
        public static string[] SENDER_IDS = new[] {Constants.SenderId};
        #endregion
    }
}

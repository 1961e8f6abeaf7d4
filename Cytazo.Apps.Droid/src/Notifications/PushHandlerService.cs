/*
 * Receives GCM push events and connects them to Azure Notification Hubs and the app's UI.
 * Subscribe stores the tags in a static field and starts GCM registration. GCM then calls
 * OnRegistered, which builds a hub client, removes older registrations for the id, registers with
 * the stored tags and sets "RegisteredForPush" in the Forms application properties. OnMessage
 * takes the "message" extra and shows it as a Forms alert on the main thread. If the alert fails,
 * the text goes to push.txt and a system notification is posted through CreateNotification.
 * Unregister takes the reverse path, which ends in OnUnRegistered clearing the hub registrations
 * and setting the flag to false.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Gcm;
using Java.Lang;
using WindowsAzure.Messaging;
using System.Text;
using Xamarin.Forms;
using Cytazo.Apps.Droid;

namespace Cytazo.Apps.Droid.Notifications
{
    [Service]
    public class PushHandlerService : GcmServiceBase
    {

        //Set after Registering sucessfull at GCM Server
        public static string RegistrationID { get; private set; }
        /// <summary>
        /// Recreated from the Constants values in OnRegistered and OnUnRegistered, and null on this
        /// instance until one of them has run.
        /// </summary>
        private NotificationHub Hub { get; set; }

        public event Action<string> DidReceiveMessage;
        /// <summary>
        /// The base class is given the sender ids to register with, which here is only
        /// Constants.SenderId.
        /// </summary>
        public PushHandlerService() : base(new string[] { Constants.SenderId })
        {
            Log.Info(MyBroadcastReceiver.TAG, "PushHandlerService() constructor");
        }

        private void PushHandlerService_DidReceiveMessage(string obj)
        {
           
        }
        /// <summary>
        /// Will be Called after Successfull Registration at GCM Server
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="registrationId">Registration identifier.</param>
        protected override void OnRegistered(Context context, string registrationId)
        {
            Log.Verbose(MyBroadcastReceiver.TAG, "GCM Registered: " + registrationId);
            RegistrationID = registrationId;
            Hub = new NotificationHub(Constants.NotificationhubName, Constants.ListenConnectionString, context);
            try
            {
                // Existing hub registrations for this id are removed first, so a changed tag set
                // replaces the old one instead of being added to it. A failure here is only
                // logged, and registration still goes ahead.
                Hub.UnregisterAll(registrationId);
            }
            catch (System.Exception ex)
            {
                Log.Error(MyBroadcastReceiver.TAG, ex.Message);
            }

            try
            {
                // Uses the static tags that Subscribe stored. If Subscribe never ran on any
                // instance, tags is null here.
                Hub.Register(registrationId, tags);
                // The flag is set only when Register returns without throwing.
                Xamarin.Forms.Application.Current.Properties["RegisteredForPush"] = true;

            }
            catch (System.Exception ex)
            {
                Log.Error(MyBroadcastReceiver.TAG, ex.Message);
            }
        }


        /// <summary>
        /// Will be fired when a Message is comming from GCM Server
        /// Also on Background when message is Notification Message
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="intent">Intent.</param>
        protected override void OnMessage(Context context, Intent intent)
        {

            Log.Info(MyBroadcastReceiver.TAG, "GCM Message Received!");

            var msg = new System.Text.StringBuilder();
            try
            {
                if (intent != null && intent.Extras != null)
                {
                    foreach (var key in intent.Extras.KeySet())
                        msg.AppendLine(key + "=" + intent.Extras.Get(key).ToString());
                }
                var messageText = intent.Extras.GetString("message");
                // A push with a missing or empty "message" extra shows nothing.
                if (!string.IsNullOrEmpty(messageText))
                {
                  
                   
                            try
                            {
                                // In the foreground a notification is posted only if the alert
                                // fails. In the background one is always posted, and the alert is
                                // still attempted.
                                if (MainActivity.IsForeground)
                                {
                                    // The alert is UI work, so it is queued to the main thread.
                                    // Exceptions inside the lambda do not reach the surrounding
                                    // try, which is why the lambda has its own catch with the
                                    // fallback.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        try
                                        {
                                            await App.Context.DisplayAlert("Notification", messageText, "Ok");
                                        }
                                        catch (System.Exception)
                                        {
                                            SaveAndLoad.SaveTextFromAndroid("push.txt", messageText);
                                            CreateNotification(messageText);
                                        }
                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        try
                                        {
                                            await App.Context.DisplayAlert("Notification", messageText, "Ok");
                                        }
                                        catch (System.Exception)
                                        {
                                            SaveAndLoad.SaveTextFromAndroid("push.txt", messageText);
                                        }
                                    });
                                    // Runs at once rather than after the queued alert, so the
                                    // notification appears even if the alert later succeeds.
                                    CreateNotification(messageText);
                                }
                            }
                            catch (System.Exception)
                            {
                                // If showing the message fails, here or on the main thread, the
                                // text is written to push.txt so that LoadText can show it on the
                                // next start, and a notification is still posted.
                                SaveAndLoad.SaveTextFromAndroid("push.txt", messageText);
                                CreateNotification(messageText);
                            }
                }


               
            }

            catch (System.Exception e)
            {
                // Any other failure, such as reading the extras, is logged at info level and the
                // message is dropped.
                Android.Util.Log.Info(MyBroadcastReceiver.TAG, e.Message);
            }
        }
        /// <summary>
        /// Builds and posts a system notification that carries the full message and reopens
        /// MainActivity when tapped. On any error the exception is written to the console and
        /// nothing is posted.
        /// </summary>
        private void CreateNotification(string messageText)
        {

            try
            {

                System.Console.WriteLine("SendNotification");
                NotificationManagerCompat notificationManager = NotificationManagerCompat.From(this);
                System.Console.WriteLine("Created Manager");

                //Create Intent for the Main Activity so that the app will open. 
                var resultIntent = new Intent(this, typeof(MainActivity));
                // SingleTop with ClearTop brings an existing MainActivity to the front and closes
                // the activities above it, instead of stacking a new copy.
                resultIntent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
                // Request code 0 with UpdateCurrent makes every notification share one pending
                // intent, and each new intent refreshes its extras.
                var resultPendingIntent =
                    PendingIntent.GetActivity(this, 0, resultIntent, PendingIntentFlags.UpdateCurrent);
                System.Console.WriteLine("Created Pending Intent");

                //Create an instance of a Notification
                var bigTextStyle = new NotificationCompat.BigTextStyle();
                // BigTextStyle lets the expanded notification show the whole message, while
                // SetContentText supplies the collapsed line.
                bigTextStyle.BigText(messageText);

                // AutoCancel removes the notification once the user taps it.
                var notification = new NotificationCompat.Builder(this)
                    .SetContentIntent(resultPendingIntent)
                    .SetContentTitle("Ixvovel")
                    .SetAutoCancel(true)
                    .SetStyle(bigTextStyle)
                    .SetSmallIcon(Resource.Mipmap.Logo)
                    .SetContentText(messageText).Build();

                // Set up the notification to use default sound, vibration and lights
                notification.Defaults = NotificationDefaults.All;


                // Because the id is fixed at 1234, each new message replaces the previous
                // notification instead of adding another one.
                System.Console.WriteLine("Notify");
                // Post the notification to the notification manager
                notificationManager.Notify(1234, notification);



            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Will be fired when an Error is Comming back from GCM Server
        /// </summary>
        /// <returns><c>true</c>, if recoverable error was called, <c>false</c> otherwise.</returns>
        /// <param name="context">Context.</param>
        /// <param name="errorId">Error identifier.</param>
        protected override bool OnRecoverableError(Context context, string errorId)
        {
            Log.Warn(MyBroadcastReceiver.TAG, "Recoverable Error: " + errorId);
            // Only adds a log entry; the base class still decides the return value.
            return base.OnRecoverableError(context, errorId);
        }


        /// <summary>
        /// Will be fired when a Deletion Message comes from GCM Server
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="errorId">Error identifier.</param>
        protected override void OnError(Context context, string errorId)
        {
            // Errors are only logged. RegistrationID, the hub and the RegisteredForPush flag stay
            // unchanged.
            Log.Error(MyBroadcastReceiver.TAG, "GCM Error: " + errorId);
        }

        /// <summary>
        /// Static so that the tags stored by Subscribe on one instance are seen by the service
        /// instance that later handles OnRegistered.
        /// </summary>
        static string[] tags;
        public void Subscribe(string[] tagsToRegister)
        {
            try
            {
                tags = tagsToRegister;
                // Check to ensure everything's set up right
                GcmClient.CheckDevice(global::Xamarin.Forms.Forms.Context);
                // Any exception from these checks or from Register is caught and discarded, so
                // Subscribe returns normally either way.
                GcmClient.CheckManifest(global::Xamarin.Forms.Forms.Context);

                // Register for push notifications
                Log.Info("MainActivity", "Registering...");

                // Registration finishes asynchronously, and GCM answers through OnRegistered or
                // OnError.
                GcmClient.Register(global::Xamarin.Forms.Forms.Context, Constants.SenderId);

            }
            catch (System.Exception ex) { }

        }
        public void Unregister()
        {
            try
            {
                // Check to ensure everything's set up right
                GcmClient.CheckDevice(global::Xamarin.Forms.Forms.Context);
                GcmClient.CheckManifest(global::Xamarin.Forms.Forms.Context);

                // The result arrives later in OnUnRegistered. As in Subscribe, exceptions here are
                // discarded.
                GcmClient.UnRegister(Xamarin.Forms.Forms.Context);
              


            }
            catch (System.Exception ex) { }

        }

        protected override void OnUnRegistered(Context context, string registrationId)
        {
            Log.Verbose(MyBroadcastReceiver.TAG, "GCM Unregistered: " + registrationId);

            RegistrationID = registrationId;
            Hub = new NotificationHub(Constants.NotificationhubName, Constants.ListenConnectionString, context);

            try
            {
                // Removes every hub registration for this id. The flag becomes false only if this
                // call succeeds.
                Hub.UnregisterAll(registrationId);

                Xamarin.Forms.Application.Current.Properties["RegisteredForPush"] = false;
            }
            catch (System.Exception ex)
            {
                Log.Error(MyBroadcastReceiver.TAG, ex.Message);
            }
           
        }


    }
}

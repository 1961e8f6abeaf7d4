/*
 * Saves and reads short text files in the app's Personal folder and is exposed to shared code as
 * ISaveAndLoad. The push service stores undelivered messages through the static
 * SaveTextFromAndroid. LoadText reads a file back, shows non-empty text in an Android alert on the
 * main thread and then empties push.txt.
 */
using System;
using System.IO;
using Cytazo.Apps.Droid.Notifications;
using Cytazo.Apps.Interfaces;
using Xamarin.Forms;
using Application = Android.App.Application;
[assembly: Xamarin.Forms.Dependency(typeof(SaveAndLoad))]
namespace Cytazo.Apps.Droid.Notifications
{
    public class SaveAndLoad : ISaveAndLoad
    {
        public void SaveText(string filename, string text)
        {
            try
            {
                var documentsPath = System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.Personal);
                var filePath = Path.Combine(documentsPath, filename);

                // Overwrites any existing file. Errors are swallowed, so callers get no sign that
                // a write failed.
                File.WriteAllText(filePath, text);
            }
            catch (Exception ex)
            {
            }
        }

        public string LoadText(string filename)
        {
            try
            {
                var documentsPath = System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.Personal);
                var filePath = Path.Combine(documentsPath, filename);
                var text = "";

                if (File.Exists(filePath))
                {
                    text = File.ReadAllText(filePath);
                }
                else
                {
                    // A missing file returns an empty string and shows no alert.
                    return "";
                }
                if (!string.IsNullOrEmpty(text))
                {

                        // The dialog is queued to the main thread and not awaited, so the text is
                        // returned before the user dismisses it.
                        Device.BeginInvokeOnMainThread(() => 
                        {
                            var alert = new Android.App.AlertDialog.Builder(global::Xamarin.Forms.Forms.Context);

                            alert.SetTitle("Notification");
                            alert.SetMessage(text);
                        alert.SetPositiveButton("Ok", (senderAlert,
                            args) =>
                        {
                            return;
                        });
                        alert.Create().Show();

                            });
                }
                // Empties push.txt after every successful read, so a stored push message is shown
                // only once.
                SaveText("push.txt", "");
                
                return text;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Static so the push service can call it without a DependencyService instance. Unlike
        /// SaveText, it lets exceptions reach the caller.
        /// </summary>
        public static void SaveTextFromAndroid(String filename, String text)
        {
            var documentsPath = System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.Personal);
            var filePath = Path.Combine(documentsPath, filename);

            File.WriteAllText(filePath, text);
        }
    }
}

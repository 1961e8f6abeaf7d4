/*
 * Downloads a file from a URL into the root of external storage and opens it in another app
 * through a view intent. If a file of the same name is already there, it is opened without a
 * download. DownloadFileAndOpenFile stores the target path and the WebClient in fields. The
 * completion handler and CancelDownload later read those fields, so they always act on the most
 * recent call. WebClient reports progress and completion through events, and each dialog update is
 * posted to the main thread.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Widget;
using Cytazo.Apps.Interfaces;
using System.IO;
using System.Net;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Cytazo.Apps.Droid.Providers.FileManager))]
namespace Cytazo.Apps.Droid.Providers
{

    public class FileManager : IFileManager
    {
        /// <summary>
        /// Built directly in the constructor and shared by every download for its overlays.
        /// </summary>
        private readonly DialogService_Droid _dialog;
        private string _fileName;
        private string _localPath;
        public event FileDownloadedEvent FileDownloaded;
        /// <summary>
        /// Replaced on each download call, so CancelDownload cancels only the latest one.
        /// </summary>
        WebClient client;

        public FileManager()
        {
            _dialog = new DialogService_Droid();
        }

        public void DownloadFileAndOpenFile(string fileUrl, string fileName)
        {
            _fileName = fileName;
            client = new WebClient();

            client.DownloadProgressChanged += Client_DownloadProgressChanged;
            client.DownloadFileCompleted += Client_DownloadFileCompleted;


            // The local path is this root joined with the given name, for example "a.pdf" becomes
            // "<root>/a.pdf".
            string myDir = Android.OS.Environment.ExternalStorageDirectory.Path;

            _localPath = Path.Combine(myDir, _fileName);

            // Reuse depends only on the name matching: an existing file is opened as is, and the
            // URL is never contacted.
            if (File.Exists(_localPath))
            {
                OpenFile(_localPath);
                return;
            }

            // The progress overlay starts at 0 before the asynchronous download begins.
            Device.BeginInvokeOnMainThread(()=> { _dialog.ShowProgress("Downloading File...", 0); });

            client.DownloadFileAsync(new System.Uri(fileUrl), _localPath);
        }

        void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            client.DownloadFileCompleted -= Client_DownloadFileCompleted;

            // A partial file is deleted on error. Otherwise the exists check in the next call
            // would open the incomplete file.
            if (e.Error != null)
            {
                //delete the file if error is there
                if (File.Exists(_localPath))
                {
                    File.Delete(_localPath);
                }

                Device.BeginInvokeOnMainThread(()=> {_dialog?.Toast("Download Failed...");});
                return;
            }

            // The overlay is hidden only on success. The error path shows a toast instead.
            Device.BeginInvokeOnMainThread(()=> {_dialog.HideLoading(); });

            OpenFile(_localPath);
        }

        /// <summary>
        /// The overlay is updated with each reported percentage, posted to the main thread because
        /// it touches the UI.
        /// </summary>
        void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(()=> {
                _dialog.ShowProgress("Downloading File...", e.ProgressPercentage);
    });
        }

        public void OpenFile(string path)
        {
            string mimeType = "";
            switch (Path.GetExtension(path).ToLower())
            {
                case ".doc": //  MS Word files
                case ".docx":
                    mimeType = "application/msword";
                    break;
                case ".pdf": //  Pdf files
                    mimeType = "application/pdf";
                    break;
                case ".xls": //  MS Excel
                case ".xlsx":
                    mimeType = "application/vnd.ms-excel";
                    break;
                case ".jpg": // Images
                case ".jpeg":
                    mimeType = "image/jpeg";
                    break;
                case ".png":
                    mimeType = "image/png";
                    break;
                case ".pptx":
                    mimeType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                    break;
                default:
                    mimeType = "*/*";
                    break;    
            }

            Java.IO.File file = new Java.IO.File(path);
            // The file is made readable before its file URI is handed to the viewing app.
            file.SetReadable(true);
            Android.Net.Uri uri = Android.Net.Uri.FromFile(file);
            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, mimeType);
            // NewTask lets the viewer start in its own task from this context.
            intent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
            try
            {
                // StartActivity throws when no installed app handles the intent. The catch then
                // shows a short toast instead.
                Forms.Context.StartActivity(intent);
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(()=> { Android.Widget.Toast.MakeText(Forms.Context, "No Application Available To View This File..", Android.Widget.ToastLength.Short).Show(); });
            }

            
        }
        /// <summary>
        /// Cancels the current client, if any, and deletes whatever file sits at the last local
        /// path. Any exception is swallowed.
        /// </summary>
        public void CancelDownload()
        {
            try
            {
                client?.CancelAsync();

                if (File.Exists(_localPath))
                {
                    File.Delete(_localPath);
                }
            }
            catch (Exception e)
            {
            }

        }
    }
}

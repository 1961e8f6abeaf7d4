/*
 * Shows loading, progress and toast overlays through AndHUD on the current Forms context.
 * HideLoading dismisses whichever overlay is up.
 */
using System;
using AndroidHUD;
using Cytazo.Apps.Interfaces;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Cytazo.Apps.Droid.Providers.DialogService_Droid))]
namespace Cytazo.Apps.Droid.Providers
{
    internal class DialogService_Droid : IDialogService
    {
        public void HideLoading()
        {
            AndHUD.Shared.Dismiss(Forms.Context);
        }

        public void ShowLoading(string title = "Loading")
        {
            // A progress of -1 is passed with a clear mask and a 30-second timeout.
            AndHUD.Shared.Show(Xamarin.Forms.Forms.Context, title,-1, MaskType.Clear,TimeSpan.FromSeconds(30));
        }

        public void Toast(string message)
        {
            AndHUD.Shared.ShowToast(Xamarin.Forms.Forms.Context, message, MaskType.None, TimeSpan.FromSeconds(3), false);
        } 

        public void ShowProgress(string title, int progress)
        {
            // The title argument is not used: the fixed text is shown with the given percentage
            // over a black mask.
            AndHUD.Shared.Show(Xamarin.Forms.Forms.Context, "Downloading file...", progress,
                MaskType.Black);
        }
    }
}

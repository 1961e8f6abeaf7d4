/*
 * Loads the current user's fields into bindable properties, lets the user replace the avatar
 * through the media plugin, and saves the edits. The avatar path moves the photo to the upload
 * folder, compresses it, uploads it and stores the returned URL locally. SaveProfile stores the
 * text fields locally before sending them to the server. App.Context.IsTakingPhoto is set for the
 * whole photo flow, which makes App.OnResume skip its EventResumed message when the camera or
 * picker returns.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;
using Cytazo.Apps.Views;

namespace Cytazo.Apps.ViewModels
{
    /// <summary>
    /// First-login profile: name (required), company, title and photo, saved locally and on the
    /// server before the app opens. RootPage does not exist yet, so dialogs use the page itself.
    /// </summary>
    public class CreateProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Host for the action sheet and the alerts.
        /// </summary>
        CreateProfileView _page;

        public INavigation Navigation { get; set; }

        public string ProfileImageSource { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Company { get; set; }
        public string Title { get; set; }

        public Command ChangePhotoCommand { get; set; }
        public Command SaveProfileCommand { get; set; }

        public CreateProfileViewModel(CreateProfileView page)
        {
            _page = page;
            ChangePhotoCommand = new Command(ChangePhoto);
            SaveProfileCommand = new Command(SaveProfile);

            var user = App.Context.CurrentUser;
            // A missing avatar shows the local Avatar.png image.
            ProfileImageSource = string.IsNullOrEmpty(user.AvatarUrl) ? "Avatar.png" : user.AvatarUrl;
            Email = user.Email;
            Name = user.Name;
            Company = user.Company;
            Title = user.Title;
        }

        async void ChangePhoto()
        {
            var option = await _page.DisplayActionSheet("Change Picture", "Cancel", null, "Take Photo", "Pick Photo");
            MediaFile file = null;
            // Set before the camera or picker opens, so the resume on return is not treated as
            // resuming the event.
            App.Context.IsTakingPhoto = true;
            // Cancel, a dismissed sheet or an unsupported option leaves file null.
            if (option == "Take Photo" && CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
            {
                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "ProfileAatars",
                    Name = "avatar.jpg"
                });
            }
            else if (option == "Pick Photo" && CrossMedia.Current.IsPickPhotoSupported)
            {
                file = await CrossMedia.Current.PickPhotoAsync();
            }

            // Nothing was chosen: the flag is cleared and nothing else changes.
            if (file == null)
            {
                App.Context.IsTakingPhoto = false;
                return;
            }

            DependencyService.Get<IDialogService>().ShowLoading("Changing avatar...");
            try
            {
                var compressor = DependencyService.Get<IImageCompressor>();
                // Order matters: the compressor works on the moved copy's path, and the upload
                // sends the compressed bytes.
                string path = await compressor.MoveToUploadFolder(file.Path, file.GetStream());
                byte[] imageOptimized = await compressor.CompressProfileAvatar(path);
                // The server's URL for the new avatar becomes both the shown image and the stored
                // AvatarUrl.
                string imageUrl = await App.Context.Api.UploadAvatarImage(imageOptimized);

                ProfileImageSource = imageUrl;
                OnPropertyChanged("ProfileImageSource");
                App.Context.CurrentUser.AvatarUrl = imageUrl;
                // Saved locally right away, so the new avatar is kept even if SaveProfile never
                // runs.
                App.Context.Storage.Upsert(App.Context.CurrentUser);
                DependencyService.Get<IDialogService>().HideLoading();
            }
            catch (Exception)
            {
                // A failure while moving, compressing or uploading leaves the old image and
                // AvatarUrl in place.
                DependencyService.Get<IDialogService>().HideLoading();
                await _page.DisplayAlert("Error", "Something went wrong, failed to change image", "Ok");
            }
            // Reached after a success or a handled failure, so the file is disposed and the flag
            // cleared either way.
            file.Dispose();
            App.Context.IsTakingPhoto = false;
        }

        async void SaveProfile()
        {
            // Name is the only required field; Company and Title may be empty.
            if (string.IsNullOrEmpty(Name))
            {
                DependencyService.Get<IDialogService>().Toast("Name is missing");
                return;
            }

            DependencyService.Get<IDialogService>().ShowLoading("Saving Profile");
            var user = App.Context.CurrentUser;
            user.Name = Name;
            user.Company = Company;
            user.Title = Title;
            // Stored locally first, so the edits persist even when the server call fails.
            App.Context.Storage.Upsert(user);

            // The avatar is already on the server through UploadAvatarImage.
            var json = JsonConvert.SerializeObject(new User
            {
                Name = Name,
                Company = Company,
                Title = Title
            });
            try
            {
                // Sends only name, company and title, as JSON, for this UserId.
                await App.Context.Api.CreateEditUserProfile(user.UserId, json);
                DependencyService.Get<IDialogService>().HideLoading();
            }
            catch (Exception)
            {
                DependencyService.Get<IDialogService>().HideLoading();
                // The failure is only reported; the local save stands.
                DependencyService.Get<IDialogService>().Toast("Failed to save changes on server, only saved locally");
            }

            // The app opens whether or not the server accepted the profile.
            Application.Current.MainPage = new RootPage();
        }
    }
}

/*
 * Holds the current user's editable profile, read in the constructor from App.Context.CurrentUser
 * and from the current conference's style colors. ToggleEditMode switches between viewing and
 * editing. Callers check IsOkToSave before SaveChanges, which writes the fields to local storage
 * first and only then sends them to the API. ChangePhotoCommand opens a menu that leads to
 * TakePhoto or PickPhoto. Both compress and upload the image, then pass the returned URL to
 * SetProfileImage, which shows it and stores it locally. The properties are plain auto-properties,
 * so every later change is announced with an explicit OnPropertyChanged call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Cytazo.Apps.Interfaces;
using Newtonsoft.Json;
using Cytazo.Apps.Models;
using Plugin.Media;
using Humanizer;
using Plugin.Media.Abstractions;

namespace Cytazo.Apps.ViewModels
{
    public class ProfileViewModel : Helpers.ViewModelBase
    {

        public Color Accent1Color { get; set; }

        public Color FabRippleColor { get; set; }

        public bool EditMode { get; set; }

        public List<Conference> Conferences { get; set; }

        public string Email { get; set; }

        public string Name { get; set; }

        public string Company { get; set; }

        public string Title { get; set; }

        public string ProfileImageSource { get; set; }

        public bool IsIos { get; set; }

        public string EditIosText { get; set; }

        public Command ChangePhotoCommand { get; set; }

        internal void ToggleEditMode()
        {
            EditMode = !EditMode;
            // On iOS the edit control is a text button, so its caption follows the mode: "Save"
            // while editing and "Edit" otherwise.
            if (Device.OS == TargetPlatform.iOS)
            {
                EditIosText = EditMode ? "Save" : "Edit";
                OnPropertyChanged("EditIosText");
            }

            // Bindings see the flipped EditMode only through this notification, because the
            // property raises nothing itself.
            OnPropertyChanged("EditMode");
        }

        ListView _conferenceList;
        public ProfileViewModel(ListView conferenceList)
        {
            _conferenceList = conferenceList;
            ChangePhotoCommand = new Command(ChangePhoto);
            Conferences = App.Context.CurrentUser.Conferences;
            
            if(Conferences != null)
            {
                // Sizes the list so every row fits at 60 units each, so 3 conferences give a
                // height of 180. When Conferences is null the height is left as it was.
                _conferenceList.HeightRequest = Conferences.Count * 60;
            }
            OnPropertyChanged("Conferences");

            // A user with no avatar URL gets the bundled "Avatar.png" image instead.
            if (string.IsNullOrEmpty(App.Context.CurrentUser.AvatarUrl))
            {
                ProfileImageSource = "Avatar.png";
            }
            else
            {
                ProfileImageSource = App.Context.CurrentUser.AvatarUrl;
            }

            Accent1Color = Xamarin.Forms.Color.FromHex(App.Context.CurrentConference.Style.Accent1);
            Email = App.Context.CurrentUser.Email;
            Name = App.Context.CurrentUser.Name;
            Title = App.Context.CurrentUser.Title;
            Company = App.Context.CurrentUser.Company;
            FabRippleColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarColor);

            // IsIos and EditIosText are set only on iOS. On other platforms they stay false and
            // null.
            if (Device.OS == TargetPlatform.iOS)
            {
                IsIos = true;
                EditIosText = "Edit";

            }

        }

        /// <summary>
        /// Only the name is required, and title and company may be empty. A missing name shows a
        /// toast and returns false.
        /// </summary>
        internal bool IsOkToSave()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return true;
            }

            DependencyService.Get<IDialogService>().Toast("Name is missing");
            return false;
        }

        internal async Task SaveChanges()
        {
            
            DependencyService.Get<IDialogService>().ShowLoading("Updating Profile");
            
            // The local user record is changed and stored before the server call, so the edits
            // persist on the device even if the request fails.
            App.Context.CurrentUser.Name = Name;
            App.Context.CurrentUser.Title = Title;
            App.Context.CurrentUser.Company = Company;
            App.Context.CurrentUser.AvatarUrl = ProfileImageSource;

            App.Context.Storage.Upsert(App.Context.CurrentUser);
            // Only name, company and title go into the JSON body. The avatar URL and the email are
            // not sent here.
            var json = JsonConvert.SerializeObject(new Models.User
            {
                Name = this.Name,
                Company = this.Company,
                Title = this.Title
            });

            // The loading dialog is hidden on both paths. A failure only adds a toast saying the
            // changes were saved locally.
            try { 
                var result = await App.Context.Api.CreateEditUserProfile( App.Context.CurrentUser.UserId, json );
                DependencyService.Get<IDialogService>().HideLoading();
            }
            catch(Exception ex)
            {
                DependencyService.Get<IDialogService>().HideLoading();
                DependencyService.Get<IDialogService>().Toast("Failed to save changes on server, only saved locally");
            }

        }



        /* Change / take photo */

        private async void ChangePhoto()
        {
            // DisplayActions returns the text of the chosen button, and the switch matches those
            // same strings. Renaming a label therefore means changing its case too.
            var options = await App.Context.DisplayActions( "Change Picture", "Cancel", 
                new[] { "Take Photo", "Pick Photo" });
            switch (options)
            {

                
                case "Take Photo":   // Take Photo 
                    // TakePhoto and PickPhoto are async void, so they start without being awaited
                    // and ChangePhoto returns at once.
                    TakePhoto();
                    break;

                case "Pick Photo":   // Pick Photo 
                    PickPhoto();
                    break;
               
                default:
					// Cancel
					return;
            }

        }


        private async void TakePhoto()
        {

			// Without a usable camera the method returns silently and shows no message.
			if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
			{
				return;
			}

			// Each capture is stored under the same directory and the file name "avatar.jpg".
			var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
			{
				Directory = "ProfileAatars",
				Name = "avatar.jpg"
			});
            
            App.Context.IsTakingPhoto = true;
			// A null file means the capture was cancelled, so the flag is cleared and nothing else
			// happens.
			if (file == null)
			{
                App.Context.IsTakingPhoto = false;
                return;
			}

            // Show the lodaing
			DependencyService.Get<IDialogService>().ShowLoading("Changing avatar...");

			try
			{
				// The photo is first copied into the upload folder, and the copy's path is what
				// gets compressed. That is why the media file can be disposed right after.
				string path = await DependencyService.Get<IImageCompressor>().MoveToUploadFolder(file.Path, file.GetStream());

				file.Dispose();

				byte[] imageOptimized = await DependencyService.Get<IImageCompressor>().CompressProfileAvatar(path);
				string imageUrl = await App.Context.Api.UploadAvatarImage(imageOptimized);

                SetProfileImage(imageUrl);

				DependencyService.Get<IDialogService>().HideLoading();
                App.Context.IsTakingPhoto = false;
            }
            catch(Exception ex)
			{
				// A failure in copying, compressing or uploading lands here. The flag is cleared,
				// the loading dialog closes and an alert is shown, while the avatar stays
				// unchanged.
				App.Context.IsTakingPhoto = false;
				DependencyService.Get<IDialogService>().HideLoading();
				await App.Context.DisplayAlert("Error", "Something went wrong, failed to change image", "Ok");
			}



		}

		/// <summary>
		/// Called only with a URL returned by a successful upload. It refreshes the shown image and
		/// updates the stored user record without calling CreateEditUserProfile.
		/// </summary>
		void SetProfileImage(string imageUrl)
		{
			// Show the image
			ProfileImageSource = imageUrl;
            OnPropertyChanged("ProfileImageSource");

			// Save the new image to local db as well
			App.Context.CurrentUser.AvatarUrl = imageUrl;
			App.Context.Storage.Upsert(App.Context.CurrentUser);

		}

        /// <summary>
        /// Works like TakePhoto, but the picked file is compressed where it is, with no copy to the
        /// upload folder. IsTakingPhoto is set before the picker opens.
        /// </summary>
        private async void PickPhoto()
        {

			if (!CrossMedia.Current.IsPickPhotoSupported)
			{
				return;
			}
            App.Context.IsTakingPhoto = true;
            var file = await CrossMedia.Current.PickPhotoAsync();
			if (file == null)
			{
                App.Context.IsTakingPhoto = false;
                return;
			}

            DependencyService.Get<IDialogService>().ShowLoading("Changing avatar...");

            try
            {
                byte[] imageOptimized = await DependencyService.Get<IImageCompressor>().CompressProfileAvatar(file.Path);

                string imageUrl = await App.Context.Api.UploadAvatarImage(imageOptimized);
                SetProfileImage(imageUrl);

                DependencyService.Get<IDialogService>().HideLoading();
                App.Context.IsTakingPhoto = false;
            }
            catch(Exception ex)
            {
                App.Context.IsTakingPhoto = false;
                DependencyService.Get<IDialogService>().HideLoading();
                await App.Context.DisplayAlert("Error", "Something went wrong, failed to change image", "Ok");
            }
			// The picked file is disposed after the try block, whether the upload succeeded or
			// failed.
			file.Dispose();
		}

    }
}

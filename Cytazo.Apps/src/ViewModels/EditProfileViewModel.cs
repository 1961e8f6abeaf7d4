/*
 * Edits the current user's profile. The constructor copies the user's fields and avatar into
 * bindable properties. SaveProfile writes name, title, company and avatar back, upserts the user
 * and closes the modal. ChangePhoto routes to the camera or the gallery, and each sets
 * ProfileImageSource to the chosen file's local path and notifies the view.
 */
using System;
using Xamarin.Forms;
using Cytazo.Apps.Helpers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Cytazo.Apps.Models;

namespace Cytazo.Apps.ViewModels
{
    public class EditProfileViewModel : ViewModelBase
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Company { get; set; }
        public string Title { get; set; }

        public string ProfileImageSource { get; set; }

        public Color Accent1Color { get; set; }

        public Command ChangePhotoCommand { get; set; }
        public Command  SaveProfileCommand { get; set; }

        public EditProfileViewModel()
        {
            ChangePhotoCommand = new Command(ChangePhoto);
            SaveProfileCommand = new Command(SaveProfile);

            if(string.IsNullOrEmpty(App.Context.CurrentUser.AvatarUrl))
            {
                // This is a bundled placeholder used when the user has no avatar URL.
                ProfileImageSource = "Avatar.png";
            }
            else
            {
                ProfileImageSource = App.Context.CurrentUser.AvatarUrl;
            }
            Accent1Color = Color.FromHex(App.Context.CurrentConference.Style.Accent1);
            Email = App.Context.CurrentUser.Email;
            Name = App.Context.CurrentUser.Name;
            Title = App.Context.CurrentUser.Title;
            Company = App.Context.CurrentUser.Company;
        }


        async void SaveProfile()
        {
            // Email is displayed but never written back, so edits to it are discarded.
            App.Context.CurrentUser.Name = Name;
            App.Context.CurrentUser.Title = Title;
            App.Context.CurrentUser.Company = Company;
            // This may be a local file path from TakePhoto or PickPhoto, or the "Avatar.png"
            // placeholder, and the stored AvatarUrl takes whichever one is current.
            App.Context.CurrentUser.AvatarUrl = ProfileImageSource;

            App.Context.Storage.Upsert<CytazoUser>(App.Context.CurrentUser);

            await App.Context.PopModalPage();


        }


        async void ChangePhoto()
        {
            var result = await App.Context.DisplayActions("Choose media", "Cancel", new string[] { "Take Photo", "Pick Photo" });
            // Any other result, such as Cancel, does nothing.
            switch (result)
            {
                case "Take Photo":
                    // TakePhoto and PickPhoto are not awaited, so ChangePhoto finishes before a
                    // photo arrives. The view is updated later through the change notification in
                    // each method.
                    TakePhoto();
                    break;
                case "Pick Photo":
                    PickPhoto();
                    break;

            }
        }



        async void TakePhoto()
        {
            // On devices without a usable camera, the method returns without any message.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                return;
            }


            var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                Directory = "profileimae",
                Name = "profile.jpg"
            });

            // A null file, as when the capture is cancelled, leaves the current image unchanged.
            if (file == null)
                return;

            this.ProfileImageSource = file.Path;
            // The property does not raise change notifications on its own, so the view is told
            // here to reload the image.
            OnPropertyChanged("ProfileImageSource");
        }

        async void PickPhoto()
        {
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                return;
            }


            var file = await CrossMedia.Current.PickPhotoAsync();

            // A null result, as when the picker is dismissed, keeps the existing image.
            if (file == null)
                return;

            this.ProfileImageSource = file.Path;
            OnPropertyChanged("ProfileImageSource");

        }

       

    }
}

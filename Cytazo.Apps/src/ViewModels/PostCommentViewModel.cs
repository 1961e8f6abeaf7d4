/*
 * Posts a comment on one activity for the signed-in user and closes the modal page that hosts it.
 * The constructor fills the display fields from App.Context.CurrentUser, falling back to a bundled
 * avatar image and to the email address. SendComment posts CommentText through App.Context.Api,
 * broadcasts the returned comment and pops the page, with a loading indicator shown for the whole
 * call.
 */
using System;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Xamarin.Forms;
using Cytazo.Apps.Models;

namespace Cytazo.Apps.ViewModels
{
    public class PostCommentViewModel : ViewModelBase 
    {
        int _activityId;

        public string CommentText { get; set; }
        public Command SendCommand { get; set; }

        public PostCommentViewModel(int activityId,string title)
        {
            SendCommand = new Command(SendComment);
            _activityId = activityId;
            SessionTitle = title;
            EditPlaceHolder = "Say Something...";
            OnPropertyChanged("EditPlaceHolder");
            ProfileImageSource = App.Context.CurrentUser.AvatarUrl;

            if (string.IsNullOrEmpty(ProfileImageSource))
            {
                ProfileImageSource = "Avatar.png";
            }

            Name = App.Context.CurrentUser.Name;

            if (string.IsNullOrEmpty(Name))
            {
                Name = App.Context.CurrentUser.Email;
            }
        }

        public string ProfileImageSource { get; set; }

        public string EditPlaceHolder { get; set; }

        public string Name { get; set; }

        public string SessionTitle { get; set; }

        private async void SendComment()
        {
            // IsNullOrEmpty lets whitespace-only text through to the API; only null or empty text
            // is stopped here with a toast.
            if(string.IsNullOrEmpty(CommentText))
            {
                DependencyService.Get<IDialogService>().Toast("Comment is empty");

                return;
            }

            DependencyService.Get<IDialogService>().ShowLoading("Posting comment...");

            try
            {
                var postComment = new PostComment()
                {
                    Comment = this.CommentText
                };

                // The id goes to the API as a string. Because each step is awaited inside the try,
                // a failure in the call, the broadcast or the pop lands in the catch below.
                var comment = await App.Context.Api.PostComment(_activityId.ToString(), postComment);
                // Sent with ViewModelBase as the sender type, so only ViewModelBase subscribers to
                // "NewComment" receive the new comment.
                MessagingCenter.Send<ViewModelBase, ActivityComment>(this, "NewComment",comment);
                await App.Context.PopModalPage();
                DependencyService.Get<IDialogService>().HideLoading();
            }
            catch (Exception)
            {
                DependencyService.Get<IDialogService>().HideLoading();
                DependencyService.Get<IDialogService>().Toast("Failed to post");
            }
        }
    }
}

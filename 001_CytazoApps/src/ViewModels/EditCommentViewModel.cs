using System;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Xamarin.Forms;
using Cytazo.Apps.Models;

namespace Cytazo.Apps.ViewModels
{
    /// <summary>
    /// Edits one of the user's own comments and hands the edited comment to the session page.
    /// </summary>
    public class EditCommentViewModel : ViewModelBase
    {
        int _activityId;
        string _commentId;

        public string CommentText { get; set; }
        public Command SendCommand { get; set; }
        public string ProfileImageSource { get; set; }
        public string Name { get; set; }
        public string SessionTitle { get; set; }

        public EditCommentViewModel(int activityId, string sessionTitle, string comment, string commentId)
        {
            SendCommand = new Command(SendComment);
            _activityId = activityId;
            _commentId = commentId;
            SessionTitle = sessionTitle;
            CommentText = comment;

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

        private async void SendComment()
        {
            if (string.IsNullOrEmpty(CommentText))
            {
                DependencyService.Get<IDialogService>().Toast("Comment is empty");
                return;
            }

            DependencyService.Get<IDialogService>().ShowLoading("Saving comment...");
            try
            {
                var comment = await App.Context.Api.EditComment(_activityId.ToString(), _commentId, CommentText);
                // The session page replaces the comment with the same id.
                MessagingCenter.Send<ViewModelBase, ActivityComment>(this, "NewComment", comment);
                await App.Context.PopModalPage();
                DependencyService.Get<IDialogService>().HideLoading();
            }
            catch (Exception)
            {
                DependencyService.Get<IDialogService>().HideLoading();
                DependencyService.Get<IDialogService>().Toast("Failed to save");
            }
        }
    }
}

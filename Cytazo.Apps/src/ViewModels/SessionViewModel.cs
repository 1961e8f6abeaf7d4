/*
 * Backs one session page: its details, its speakers, its comments and its calendar, rating and
 * question actions. Comments load through LoadComments. After that, MessagingCenter handlers added
 * by Register and removed by Unregister keep them current, so the page must pair those two calls.
 * The comment handlers cover this user's posts and edits as well as hub notices, filter by
 * activity id, and apply changes on the main thread through AddOrReplace and RemoveComment. A
 * QuestionAvailable message shows an answer button on iOS and the floating button elsewhere;
 * HasOpenQuestions decides both. Most properties have plain setters, so each change is followed by
 * an explicit OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;
using Cytazo.Apps.Service;
using Cytazo.Apps.Views;
using Cytazo.Apps.Views.CustomViews;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Cytazo.Apps.ViewModels
{
    /// <summary>
    /// One session: its details and actions (the list header) and its comments, which are kept up
    /// to date from this user's posts and edits and from the hub.
    /// </summary>
    public class SessionViewModel : ViewModelBase
    {
        /// <summary>
        /// The page's floating button; RenderFab drives it through its Show delegate.
        /// </summary>
        FloatingActionButtonView _fab;

        /// <summary>
        /// The session passed to the constructor. HasOpenQuestions prefers the copy with the same
        /// id in the current conference.
        /// </summary>
        public ConferenceActivity Activity { get; set; }

        public List<Speaker> Speakers { get; set; }

        /// <summary>
        /// LoadComments replaces this collection, raising a property change; AddOrReplace and
        /// RemoveComment edit it in place.
        /// </summary>
        public ObservableCollection<ActivityComment> Comments { get; set; }

        public bool ListRefreshing { get; set; }

        public Color Accent1Color { get; set; }

        public Color FabRippleColor { get; set; }

        public Action<object, EventArgs> FabClicked { get; set; }

        /// <summary>
        /// Used only on iOS, where RenderAnswerButton sets it instead of showing the floating
        /// button.
        /// </summary>
        public bool ShowAnswerButton { get; set; }

        public string RateText { get; set; }

        public string CalendarText { get; set; }

        /// <summary>
        /// Only SetInCalendar sets this, and nothing resets it, so AddToCalendar stops adding once
        /// it is true.
        /// </summary>
        public bool InCalendar { get; set; }

        public Command Refresh { get; set; }
        public Command EditCommentCommand { get; set; }
        public Command SpeakerTappedCommand { get; set; }
        public Command PostCommentCommand { get; set; }
        public Command RateCommand { get; set; }
        public Command AnswerQuestionCommand { get; set; }
        public Command CheckCalendarCommand { get; set; }
        public Command AddToCalendarCommand { get; set; }

        /// <summary>
        /// Reads colours and speakers from App.Context.CurrentConference, so a conference must be
        /// loaded before a session page is built.
        /// </summary>
        public SessionViewModel(ConferenceActivity activity, FloatingActionButtonView fab)
        {
            Activity = activity;
            _fab = fab;
            Comments = new ObservableCollection<ActivityComment>();
            Accent1Color = Color.FromHex(App.Context.CurrentConference.Style.Accent1);
            FabRippleColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarColor);
            // Keeps the conference's speakers, in conference order, whose id appears in the
            // session's SpeakerIdsKey. For example, keys 3 and 5 keep just those two speakers.
            Speakers = App.Context.CurrentConference.Speakers
                .Where(s => activity.SpeakerIdsKey.Any(k => k.SpeakerId == s.SpeakerId)).ToList();
            // Set once here from HasRating; later it changes only through the ActivityRated
            // message.
            RateText = activity.HasRating ? "You have rated this session" : "Rate this session";
            CalendarText = "Add to calendar";

            // The binding replaces fab.Clicked, so it has to do what the page set it to.
            FabClicked = (s, e) => AnswerQuestion();

            // Sets ListRefreshing and raises it by hand around the load, so the pull-to-refresh
            // spinner stops even if loading fails.
            Refresh = new Command(async () =>
            {
                ListRefreshing = true;
                OnPropertyChanged("ListRefreshing");
                await LoadComments();
                ListRefreshing = false;
                OnPropertyChanged("ListRefreshing");
            });
            EditCommentCommand = new Command(o => EditComment((ActivityComment)o));
            SpeakerTappedCommand = new Command(async o => await App.Context.NavigateToPage(new SpeakerView((Speaker)o)));
            // Opens the post page as a modal. The new comment comes back through the NewComment
            // message handled in Register.
            PostCommentCommand = new Command(async () => await App.Context.NavigateToModalPage(new PostCommentView(Activity.ActivityId, Activity.Title)));
            RateCommand = new Command(Rate);
            AnswerQuestionCommand = new Command(AnswerQuestion);
            CheckCalendarCommand = new Command(CheckCalendar);
            AddToCalendarCommand = new Command(AddToCalendar);
        }

        public void Register()
        {
            // Own posts and edits, such as those sent by EditCommentViewModel, arrive as full
            // ActivityComment objects. Null comments and comments on other sessions are ignored.
            MessagingCenter.Subscribe<ViewModelBase, ActivityComment>(this, "NewComment", (s, comment) =>
            {
                if (comment != null && comment.ActivityId == Activity.ActivityId)
                {
                    // Comments is bound to the list, so it is changed on the main thread.
                    Device.BeginInvokeOnMainThread(() => AddOrReplace(comment));
                }
            });

            // The hub only says which comment changed; the comment itself is fetched.
            MessagingCenter.Subscribe<SignalRService, Comment>(this, "NewComment", async (s, c) =>
            {
                if (c.ActivityId != Activity.ActivityId)
                {
                    return;
                }
                // If the fetch returns null, nothing is added.
                var comment = await App.Context.Api.GetSingleComment(Activity.ActivityId.ToString(), c.CommentId);
                if (comment != null)
                {
                    Device.BeginInvokeOnMainThread(() => AddOrReplace(comment));
                }
            });

            // Removes the comment by id; the same main-thread rule applies.
            MessagingCenter.Subscribe<SignalRService, Comment>(this, "CommentDeleted", (s, c) =>
            {
                if (c.ActivityId == Activity.ActivityId)
                {
                    Device.BeginInvokeOnMainThread(() => RemoveComment(c.CommentId));
                }
            });

            // Handles rating by updating the text and raising the change itself.
            MessagingCenter.Subscribe<ViewModelBase>(this, "ActivityRated", (s) =>
            {
                RateText = "You have rated this session";
                OnPropertyChanged("RateText");
            });

            // Which control shows open questions depends on the platform: the answer button on
            // iOS, the floating button elsewhere.
            MessagingCenter.Subscribe<ViewModelBase>(this, "QuestionAvailable", (s) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        RenderAnswerButton();
                    }
                    else
                    {
                        RenderFab();
                    }
                });
            });
        }

        /// <summary>
        /// Removes all five subscriptions Register adds, matching each one by sender type and
        /// message name.
        /// </summary>
        public void Unregister()
        {
            MessagingCenter.Unsubscribe<ViewModelBase, ActivityComment>(this, "NewComment");
            MessagingCenter.Unsubscribe<SignalRService, Comment>(this, "NewComment");
            MessagingCenter.Unsubscribe<SignalRService, Comment>(this, "CommentDeleted");
            MessagingCenter.Unsubscribe<ViewModelBase>(this, "ActivityRated");
            MessagingCenter.Unsubscribe<ViewModelBase>(this, "QuestionAvailable");
        }

        /// <summary>
        /// Matches by Id. An existing comment is replaced in place, so an edited third comment
        /// stays third. A new comment goes on top, keeping the newest-first order that LoadComments
        /// sets.
        /// </summary>
        void AddOrReplace(ActivityComment comment)
        {
            var old = Comments.FirstOrDefault(c => c.Id == comment.Id);
            if (old != null)
            {
                Comments[Comments.IndexOf(old)] = comment;
            }
            else
            {
                Comments.Insert(0, comment);
            }
        }

        /// <summary>
        /// An unknown id is ignored. A hub delete arriving after a local delete of the same comment
        /// therefore changes nothing.
        /// </summary>
        void RemoveComment(string commentId)
        {
            var old = Comments.FirstOrDefault(c => c.Id == commentId);
            if (old != null)
            {
                Comments.Remove(old);
            }
        }

        /// <summary>
        /// Lets the page start a load without awaiting it.
        /// </summary>
        public async void RenderComments()
        {
            await LoadComments();
        }

        /// <summary>
        /// Fetches this session's comments and sorts them newest first by Created. An exception is
        /// swallowed and leaves the current list unchanged.
        /// </summary>
        async Task LoadComments()
        {
            try
            {
                var comments = await App.Context.Api.GetCommentsForActivity(Activity.ActivityId.ToString());
                Device.BeginInvokeOnMainThread(() =>
                {
                    Comments = new ObservableCollection<ActivityComment>(comments.OrderByDescending(c => c.Created));
                    OnPropertyChanged("Comments");
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Open questions are available now and not yet answered; the activity is looked up in the
        /// current conference, since an event sync may have replaced it.
        /// </summary>
        bool HasOpenQuestions()
        {
            // Falls back to the Activity passed in when the current conference no longer has that
            // id.
            var activity = App.Context.CurrentConference.Activities.FirstOrDefault(a => a.ActivityId == Activity.ActivityId) ?? Activity;
            // A question counts as open only if it has an AvailableFrom not after the current UTC
            // time and is not answered. For example, one that opened an hour ago and is unanswered
            // counts; one with no AvailableFrom, a future time or an answer does not.
            return activity.Questions != null && activity.Questions
                .Any(q => q.AvailableFrom.HasValue && q.AvailableFrom.Value <= DateTime.UtcNow && !q.Answered);
        }

        public void RenderFab()
        {
            // Show is assigned by the platform renderer, so it may not exist yet.
            _fab.Show?.Invoke(HasOpenQuestions());
        }

        public void RenderAnswerButton()
        {
            // Set and raised on every call, so the button also hides once no question is open.
            ShowAnswerButton = HasOpenQuestions();
            OnPropertyChanged("ShowAnswerButton");
        }

        public async void AnswerQuestion()
        {
            await App.Context.NavigateToPage(new AvailableQuestionsView(Activity));
        }

        /// <summary>
        /// Checks HasRating on the Activity held here before opening the rating page.
        /// </summary>
        async void Rate()
        {
            if (Activity.HasRating)
            {
                DependencyService.Get<IDialogService>().Toast("You have already rated this session");
                return;
            }
            await App.Context.NavigateToModalPage(new RateActivityView(Activity));
        }

        /// <summary>
        /// Only the author may change a comment: edit opens EditCommentView, delete removes it here
        /// and on the server.
        /// </summary>
        async void EditComment(ActivityComment comment)
        {
            // Taps on other people's comments do nothing.
            if (comment.User.Id != App.Context.CurrentUser.UserId)
            {
                return;
            }

            // Any choice other than Edit or Delete, such as Cancel, does nothing.
            var action = await App.Context.DisplayActions("Your comment", "Cancel", new[] { "Edit", "Delete" });
            if (action == "Edit")
            {
                // The edited comment comes back through the NewComment message and replaces the
                // old one at its position.
                await App.Context.NavigateToModalPage(new EditCommentView(Activity.ActivityId, Activity.Title, comment.Comment, comment.Id));
            }
            else if (action == "Delete")
            {
                DependencyService.Get<IDialogService>().ShowLoading("Deleting comment...");
                var deleted = await App.Context.Api.DeleteComment(Activity.ActivityId.ToString(), comment.Id);
                DependencyService.Get<IDialogService>().HideLoading();
                // The comment leaves the list only after the server confirms the delete.
                if (deleted)
                {
                    RemoveComment(comment.Id);
                }
                else
                {
                    DependencyService.Get<IDialogService>().Toast("Failed to delete");
                }
            }
        }

        /// <summary>
        /// Looks for an event with the session's title during its time in the device calendars.
        /// </summary>
        async void CheckCalendar()
        {
            // Returns quietly if calendar permission is not granted. Any exception is swallowed
            // and leaves the calendar text unchanged.
            try
            {
                var permission = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Calendar);
                if (permission[Permission.Calendar] != PermissionStatus.Granted)
                {
                    return;
                }

                foreach (var calendar in await CrossCalendars.Current.GetCalendarsAsync())
                {
                    // The session's times are converted to the device's local time for the query.
                    var events = await CrossCalendars.Current.GetEventsAsync(calendar, Activity.StartTime.LocalDateTime, Activity.EndTime.LocalDateTime);
                    // Needs an exact title match; the first calendar that has one marks the
                    // session as in the calendar and ends the search.
                    if (events.Any(e => e.Name == Activity.Title))
                    {
                        SetInCalendar();
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Raises both changed properties, since their setters do not notify.
        /// </summary>
        void SetInCalendar()
        {
            InCalendar = true;
            CalendarText = "In your calendar";
            OnPropertyChanged("InCalendar");
            OnPropertyChanged("CalendarText");
        }

        /// <summary>
        /// Writes to the first calendar that can edit events. The session is marked as in the
        /// calendar only after the write succeeds.
        /// </summary>
        async void AddToCalendar()
        {
            if (InCalendar)
            {
                return;
            }

            try
            {
                var calendar = (await CrossCalendars.Current.GetCalendarsAsync()).FirstOrDefault(c => c.CanEditEvents);
                if (calendar == null)
                {
                    DependencyService.Get<IDialogService>().Toast("No calendar to add the session to");
                    return;
                }

                await CrossCalendars.Current.AddOrUpdateEventAsync(calendar, new CalendarEvent
                {
                    Name = Activity.Title,
                    Description = Activity.Description,
                    Location = Activity.Place,
                    Start = Activity.StartTime.LocalDateTime,
                    End = Activity.EndTime.LocalDateTime
                });
                SetInCalendar();
                DependencyService.Get<IDialogService>().Toast("Added to your calendar");
            }
            catch (Exception)
            {
                DependencyService.Get<IDialogService>().Toast("Could not add the session to your calendar");
            }
        }
    }
}

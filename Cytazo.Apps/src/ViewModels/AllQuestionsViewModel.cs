/*
 * Drives the Q & A list page. LoadQuestionsCommand and RefreshListCommand fetch the questions from
 * the API, newest first, and Render derives the panel flags from Failed and the list's count.
 * Every flag change is announced by hand through OnPropertyChanged, because the properties are
 * plain auto-properties. A NewQAItem message puts a question at the top on the main thread.
 * Unregister must be called when the page goes away, or NewQAItem messages keep reaching this view
 * model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using Xamarin.Forms;

namespace Cytazo.Apps.ViewModels
{
    /// <summary>
    /// The event's Q &amp; A list. Exactly one of LoadingQuestions, NoQuestions, Failed and ShowList
    /// is true once a load has started.
    /// </summary>
    public class AllQuestionsViewModel : ViewModelBase
    {
        public ObservableCollection<QuestionItemViewModel> Questions { get; set; }

        public bool LoadingQuestions { get; set; }
        public bool NoQuestions { get; set; }
        public bool Failed { get; set; }
        public bool ShowList { get; set; }
        public bool IsRefreshing { get; set; }

        public Color Accent1Color { get; set; }
        public Color FabRippleColor { get; set; }

        public Command LoadQuestionsCommand { get; set; }
        public Command RefreshListCommand { get; set; }

        public AllQuestionsViewModel()
        {
            Questions = new ObservableCollection<QuestionItemViewModel>();
            // Requires CurrentConference with a Style; the colours are read once, so a later
            // restyle is not picked up.
            Accent1Color = Color.FromHex(App.Context.CurrentConference.Style.Accent1);
            FabRippleColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarColor);

            LoadQuestionsCommand = new Command(LoadQuestions);
            RefreshListCommand = new Command(RefreshList);

            // A question the user just asked goes on top without reloading.
            MessagingCenter.Subscribe<ViewModelBase, QAItem>(this, "NewQAItem", (s, item) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Questions.Insert(0, new QuestionItemViewModel(item));
                    // A failed state is cleared because the list now holds at least one item, so
                    // Render shows the list.
                    Failed = false;
                    Render();
                });
            });
        }

        void LoadQuestions()
        {
            // Shows only the loading panel while the fetch runs.
            SetState(true, false, false, false);
            Load();
        }

        /// <summary>
        /// Pull to refresh keeps the list and spins it; Retry shows the loading panel instead.
        /// </summary>
        void RefreshList()
        {
            // With ShowList left on, the existing items stay visible under the spinner.
            if (ShowList)
            {
                IsRefreshing = true;
                OnPropertyChanged("IsRefreshing");
                Load();
            }
            else
            {
                LoadQuestions();
            }
        }

        /// <summary>
        /// async void: the commands return before the fetch ends, and errors from GetQuestions are
        /// caught here, so none escape.
        /// </summary>
        async void Load()
        {
            try
            {
                var questions = await App.Context.Api.GetQuestions();
                // A new collection replaces the old one, so the Questions notification is needed
                // for the list to rebind. For example, items created at 10:00, 9:00 and 11:00 come
                // out as 11:00, 10:00, 9:00.
                Questions = new ObservableCollection<QuestionItemViewModel>(
                    questions.OrderByDescending(q => q.Created).Select(q => new QuestionItemViewModel(q)));
                OnPropertyChanged("Questions");
                Failed = false;
            }
            catch (Exception)
            {
                // Questions keeps its earlier items, but Render shows only the Failed panel.
                Failed = true;
            }

            // Reset on every path so a pull-to-refresh spinner always stops.
            IsRefreshing = false;
            OnPropertyChanged("IsRefreshing");
            Render();
        }

        void Render()
        {
            // Example: no failure and 0 items gives NoQuestions; 3 items gives ShowList; a failure
            // gives Failed whatever the count.
            SetState(false, !Failed && Questions.Count == 0, Failed, !Failed && Questions.Count > 0);
        }

        void SetState(bool loading, bool noQuestions, bool failed, bool showList)
        {
            LoadingQuestions = loading;
            NoQuestions = noQuestions;
            Failed = failed;
            ShowList = showList;
            // The properties have no notifying setters, so each flag is announced here.
            OnPropertyChanged("LoadingQuestions");
            OnPropertyChanged("NoQuestions");
            OnPropertyChanged("Failed");
            OnPropertyChanged("ShowList");
        }

        public void Unregister()
        {
            // Call when the page is left; otherwise later NewQAItem messages still insert into
            // this list.
            MessagingCenter.Unsubscribe<ViewModelBase, QAItem>(this, "NewQAItem");
        }
    }
}

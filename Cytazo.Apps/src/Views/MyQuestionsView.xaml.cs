using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;

namespace Cytazo.Apps.Views
{
    /// <summary>
    /// The questions this user has asked while the page lives, newest first. The server's list
    /// does not say who asked, so they are collected from the "NewQAItem" messages.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyQuestionsView : ContentPage
    {
        readonly ObservableCollection<QuestionItemViewModel> _questions = new ObservableCollection<QuestionItemViewModel>();

        public MyQuestionsView()
        {
            InitializeComponent();
            QuestionList.ItemsSource = _questions;

            MessagingCenter.Subscribe<ViewModelBase, QAItem>(this, "NewQAItem", (sender, item) =>
            {
                if (!item.MyQuestion)
                    return;

                _questions.Insert(0, new QuestionItemViewModel(item));
                noQuestions.IsVisible = false;
            });
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            QuestionList.SelectedItem = null;
        }
    }
}

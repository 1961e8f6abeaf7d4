/*
 * Shows the question list page, backed by an AllQuestionsViewModel that becomes its binding
 * context and is told to load questions during construction. Adding a question opens
 * AskQuestionView modally, through a floating button on Android and a toolbar item on other
 * platforms. Tapping a row only clears the selection. Popped undoes the view model registration
 * and the tap subscription.
 */
using System.Threading.Tasks;
using Cytazo.Apps.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Views.CustomViews;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllQuestionsView : ContentPage, IPopper
    {
        public AllQuestionsView()
        {
            Title = "Q & A";

            // Set before InitializeComponent so XAML bindings resolve against this view model, and
            // before the load command, which reads it back through _vm.
            BindingContext = new AllQuestionsViewModel();
            InitializeComponent();
            QuestionList.ItemTapped += QuestionList_ItemTapped;
            if (Device.OS == TargetPlatform.Android)
            {
                // Assignment replaces any earlier handler rather than adding one.
                fab.Clicked = (sender, e) =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                            {
                                await App.Context.NavigateToModalPage(new AskQuestionView());
                            });
                    };
            }
            else
            {
                var addButton = new ToolbarItem()
                {
                    Text = "Add Question",                    
                    Icon = "Add.png"
                };
                addButton.Clicked += (sender, e) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await App.Context.NavigateToModalPage(new AskQuestionView());
                    });
                };
                ToolbarItems.Add(addButton);
            }
            _vm?.LoadQuestionsCommand.Execute(null);
        }

        void QuestionList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection leaves the row unhighlighted, so tapping it again still
            // raises ItemTapped.
            QuestionList.SelectedItem = null;
            return;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (Device.OS == TargetPlatform.Android)
            {
                try
                {
                    // Waits half a second before showing the button; any exception leads to one
                    // more guarded attempt whose errors are discarded.
                    await Task.Delay(500);
                    fab?.Show(true);
                }
                catch (System.Exception)
                {
                    try
                    {
                        if (fab?.Show == null)
                        {
                            await Task.Delay(500);
                            fab?.Show(true);
                        }
                    }
                    catch (System.Exception)
                    {
                    }                    
                }
            }
        }

        private AllQuestionsViewModel _vm
        {
            get { return (AllQuestionsViewModel)BindingContext; }
        }

        public void Popped()
        {
            // Unlike the constructor's load call, _vm is not null-checked here.
            _vm.Unregister();
            QuestionList.ItemTapped -= QuestionList_ItemTapped;
        }
    }   
}

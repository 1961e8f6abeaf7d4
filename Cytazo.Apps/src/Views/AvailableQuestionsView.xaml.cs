/*
 * Page that shows questions for a conference activity through a view model it creates, registering
 * with it while visible and routing taps to its command.
 */
using Xamarin.Forms;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;

namespace Cytazo.Apps.Views
{
    public partial class AvailableQuestionsView : ContentPage
    {
        private AvailableQuestionsViewModel _vm => (AvailableQuestionsViewModel)BindingContext;

		public AvailableQuestionsView(ConferenceActivity activity)
		{
			// Set before InitializeComponent so the XAML bindings resolve against this view model.
			BindingContext = new AvailableQuestionsViewModel(activity);

			InitializeComponent();
		}

		private void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item != null)
			{
				if (_vm.QuestionTappedCommand != null)
					if (_vm.QuestionTappedCommand.CanExecute(e))
					{
						_vm.QuestionTappedCommand.Execute(e.Item);
						((ListView)sender).SelectedItem = null;
					}
			}
		}


        protected override void OnAppearing()
        {
            _vm.Register();
			_vm.Render();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Pairs with Register in OnAppearing.
            _vm.Unregister();
			base.OnDisappearing();
        }

    }
}

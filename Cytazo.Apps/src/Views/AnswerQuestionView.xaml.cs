/*
 * Code-behind for a page that wraps a speaker question in its view model and forwards list taps to
 * that view model's command.
 */
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cytazo.Apps.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AnswerQuestionView : ContentPage
	{
		/// <summary>
		/// The cast relies on BindingContext staying the view model set in the constructor.
		/// </summary>
		AnswerQuestionViewModel _vm => (AnswerQuestionViewModel)BindingContext;

		public AnswerQuestionView(SpeakerQuestion question)
		{
			InitializeComponent();
			BindingContext = new AnswerQuestionViewModel(question);
		}

		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			// Clearing the selection afterwards lets the same row raise another tap.
			if (e.Item != null && _vm.AlternativeTappedCommand != null && _vm.AlternativeTappedCommand.CanExecute(e))
			{
				_vm.AlternativeTappedCommand.Execute(e.Item);
				((ListView)sender).SelectedItem = null; //de-select
			}
		}
	}
}

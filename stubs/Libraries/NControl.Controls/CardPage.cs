// Stand-in for NControl.Controls.CardPage: a page shown modally as a card; ShowAsync completes when it is popped.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NControl.Controls
{
	public class CardPage : ContentPage
	{
		TaskCompletionSource<bool> _closed;

		public double RequestedHeight { get; set; }
		public double RequestedWidth { get; set; }

		public async Task ShowAsync()
		{
			_closed = new TaskCompletionSource<bool>();
			Application.Current.ModalPopped += Application_ModalPopped;
			await Application.Current.MainPage.Navigation.PushModalAsync(this);
			await _closed.Task;
		}

		void Application_ModalPopped(object sender, ModalPoppedEventArgs e)
		{
			if (e.Modal != this)
				return;
			Application.Current.ModalPopped -= Application_ModalPopped;
			_closed.TrySetResult(true);
		}
	}
}

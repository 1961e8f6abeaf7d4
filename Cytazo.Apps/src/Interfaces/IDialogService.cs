/*
 * Loading overlay, toasts and progress display; view models reach it through DependencyService.
 */
namespace Cytazo.Apps.Interfaces
{
	public interface IDialogService
	{
		void ShowLoading(string title = "Loading");

		void HideLoading();

		void Toast(string message);

		void ShowProgress(string title, int progress);
	}
}

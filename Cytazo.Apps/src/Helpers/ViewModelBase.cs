using System.ComponentModel;

namespace Cytazo.Apps.Helpers
{
	/// <summary>
	/// Base of the view models; also the sender type of the app's MessagingCenter messages.
	/// </summary>
	public class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
		}
	}
}

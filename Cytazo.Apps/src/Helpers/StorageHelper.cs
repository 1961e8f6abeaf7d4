using Cytazo.Apps.Interfaces;
using Xamarin.Forms;

namespace Cytazo.Apps.Helpers
{
	public static class StorageHelper
	{
		/// <summary>
		/// The platform's database connection wrapped in the app's storage.
		/// </summary>
		public static ILocalStorage Create()
		{
			return new LocalStorage (DependencyService.Get<IDatabaseConnectionProvider> ().GetConnection ());
		}
	}
}

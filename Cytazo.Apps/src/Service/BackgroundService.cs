/*
 * Every 10 seconds, this sends locally queued favourite changes to the API on a thread-pool task.
 * The timer callback returns true so that it keeps repeating. Exceptions are swallowed, so any
 * item that was not sent stays queued for the next tick.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Cytazo.Apps.Models;
using Cytazo.Apps.Interfaces;

namespace Cytazo.Apps.Service
{
	public class BackgroundService
	{
		public BackgroundService()
		{
			Device.StartTimer(new TimeSpan(0, 0, 10), () =>
			{
				Task.Run(async () =>
				{
					try
					{
						var storage = App.Context.Storage;
						var items = storage.GetItems<FavouriteItem>();

						if (items == null || !items.Any()) {
							return;
						}

						foreach (var item in items) {
							var success = await App.Context.Api.SetFavourite (item.ActivityId.ToString (), item.Favourite);

							if (success) {
								// Only confirmed items are removed. Failed items stay queued and
								// are retried on the next tick.
								storage.Delete<FavouriteItem> (item.ActivityId);
							}
						}
					}
					catch (Exception)
					{
						
					}
				});

				return true;
			});
		}
	}
}

/*
 * Outcome of the event fetch; on NotModified, App.SyncEvent still reads Event.Etag.
 */
using Cytazo.Apps.Service.Contracts;

namespace Cytazo.Apps.Models.Service
{
	public class EventResult
	{
		public Event Event { get; set; }

		public StatusCode StatusCode { get; set; }
	}
}

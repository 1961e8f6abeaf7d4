// Stand-in for Plugin.Calendars' CrossCalendars: the device calendar, one writable default calendar kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Calendars.Abstractions;

namespace Plugin.Calendars
{
	public static class CrossCalendars
	{
		public static ICalendars Current { get; } = new CalendarsImplementation();
	}

	public class CalendarsImplementation : ICalendars
	{
		readonly List<Calendar> _calendars = new List<Calendar>
		{
			new Calendar { ExternalID = "1", Name = "Calendar", CanEditEvents = true }
		};
		readonly Dictionary<string, List<CalendarEvent>> _events = new Dictionary<string, List<CalendarEvent>>();

		List<CalendarEvent> EventsOf(Calendar calendar)
		{
			// Any ExternalID gets its own list on first use, so a calendar that GetCalendarsAsync
			// never returned reads as empty and accepts events; the plugin throws
			// ArgumentException for a calendar not found on the device.
			if (!_events.TryGetValue(calendar.ExternalID, out var events))
				_events[calendar.ExternalID] = events = new List<CalendarEvent>();
			return events;
		}

		public Task<IList<Calendar>> GetCalendarsAsync()
		{
			lock (_events)
				return Task.FromResult<IList<Calendar>>(_calendars.ToList());
		}

		// Events that overlap [start, end].
		public Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end)
		{
			lock (_events)
				return Task.FromResult<IList<CalendarEvent>>(EventsOf(calendar).Where(e => e.Start <= end && e.End >= start).ToList());
		}

		// A new event gets an ExternalID; one with a known ExternalID replaces the stored one.
		public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
		{
			lock (_events)
			{
				var events = EventsOf(calendar);
				if (calendarEvent.ExternalID == null)
					calendarEvent.ExternalID = Guid.NewGuid().ToString("N");
				events.RemoveAll(e => e.ExternalID == calendarEvent.ExternalID);
				events.Add(calendarEvent);
			}
			return Task.CompletedTask;
		}

		public Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent)
		{
			lock (_events)
				return Task.FromResult(EventsOf(calendar).RemoveAll(e => e.ExternalID == calendarEvent.ExternalID) > 0);
		}
	}
}

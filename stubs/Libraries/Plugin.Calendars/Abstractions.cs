// Stand-in for Plugin.Calendars.Abstractions (ICalendars, Calendar, CalendarEvent).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Calendars.Abstractions
{
	public interface ICalendars
	{
		Task<IList<Calendar>> GetCalendarsAsync();
		Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end);
		Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent);
		Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent);
	}

	public class Calendar
	{
		public string ExternalID { get; set; }
		public string Name { get; set; }
		public bool CanEditEvents { get; set; }
	}

	public class CalendarEvent
	{
		public string ExternalID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Location { get; set; }
		public DateTime Start { get; set; }
		public DateTime End { get; set; }
		public bool AllDay { get; set; }
	}
}

// Stands in for WindowsAzure.Messaging (Azure Notification Hubs for Android): registrations and their tags kept in memory.
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace WindowsAzure.Messaging
{
	public class Registration
	{
		public string NotificationHubPath { get; internal set; }
		public string PNSHandle { get; internal set; }
		public IReadOnlyCollection<string> Tags { get; internal set; }
	}

	public class NotificationHub
	{
		static readonly List<Registration> _registrations = new List<Registration>();
		readonly string _path;

		public NotificationHub(string notificationHubPath, string connectionString, Context context)
		{
			_path = notificationHubPath;
		}

		// The hub's current registrations (tests read the tags here).
		public static IReadOnlyList<Registration> Registrations
		{
			get { lock (_registrations) return _registrations.ToList(); }
		}

		// A device's native registration: registering again replaces its tags.
		public Registration Register(string pnsHandle, params string[] tags)
		{
			var registration = new Registration { NotificationHubPath = _path, PNSHandle = pnsHandle, Tags = (tags ?? new string[0]).ToList() };
			lock (_registrations)
			{
				_registrations.RemoveAll(r => r.NotificationHubPath == _path && r.PNSHandle == pnsHandle);
				_registrations.Add(registration);
			}
			return registration;
		}

		public void UnregisterAll(string pnsHandle)
		{
			lock (_registrations)
				_registrations.RemoveAll(r => r.NotificationHubPath == _path && r.PNSHandle == pnsHandle);
		}
	}
}

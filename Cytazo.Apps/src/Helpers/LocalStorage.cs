using System;
using System.Collections.Generic;
using System.Linq;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;
using SQLite;

namespace Cytazo.Apps.Helpers
{
	/// <summary>
	/// ILocalStorage over sqlite-net. A user's conferences, their activities and the activities'
	/// questions are rows of their own, tied by UserDbId, EventId and ActivityId; the smaller
	/// children (style, speakers, places, speaker ids, alternatives) are JSON columns.
	/// </summary>
	public class LocalStorage : ILocalStorage
	{
		static readonly Type[] Tables = {
			typeof (CytazoUser), typeof (Conference), typeof (ConferenceActivity),
			typeof (SpeakerQuestion), typeof (FavouriteItem), typeof (Contact)
		};

		readonly SQLiteConnectionWithLock _db;

		public LocalStorage(SQLiteConnectionWithLock db)
		{
			_db = db;
			using (_db.Lock ()) {
				foreach (var table in Tables) {
					_db.CreateTable (table);
				}
			}
		}

		public IEnumerable<T> GetItems<T>() where T : class, new()
		{
			using (_db.Lock ()) {
				return _db.Table<T> ().ToList ();
			}
		}

		/// <summary>
		/// A user comes back with its conferences and everything below them.
		/// </summary>
		public T GetItem<T>(object key) where T : class, new()
		{
			using (_db.Lock ()) {
				var item = _db.Find<T> (key);
				var user = item as CytazoUser;
				if (user != null) {
					user.Conferences = _db.Table<Conference> ().Where (c => c.UserDbId == user.UserDbId).ToList ();
					foreach (var conference in user.Conferences) {
						conference.Activities = _db.Table<ConferenceActivity> ().Where (a => a.EventId == conference.EventId).ToList ();
						foreach (var activity in conference.Activities) {
							activity.Questions = _db.Table<SpeakerQuestion> ().Where (q => q.ActivityId == activity.ActivityId).ToList ();
						}
					}
				}
				return item;
			}
		}

		public void Upsert<T>(T item) where T : class, new()
		{
			using (_db.Lock ()) {
				Save (item);
			}
		}

		public void UpsertWithChildren<T>(T item) where T : class, new()
		{
			using (_db.Lock ()) {
				_db.RunInTransaction (() => SaveWithChildren (item));
			}
		}

		public void Delete<T>(object key) where T : class, new()
		{
			using (_db.Lock ()) {
				_db.Delete<T> (key);
			}
		}

		public void ClearDb()
		{
			using (_db.Lock ()) {
				foreach (var table in Tables) {
					_db.DeleteAll (_db.GetMapping (table));
				}
			}
		}

		void Save(object item)
		{
			// Insert gives a new user its autoincremented UserDbId.
			if (_db.Update (item) == 0) {
				_db.Insert (item);
			}
		}

		/// <summary>
		/// Children are tied to their parent's key; a conference's or activity's old child rows
		/// are replaced by the ones it holds now.
		/// </summary>
		void SaveWithChildren(object item)
		{
			Save (item);

			var user = item as CytazoUser;
			if (user?.Conferences != null) {
				foreach (var conference in user.Conferences) {
					conference.UserDbId = user.UserDbId;
					SaveWithChildren (conference);
				}
			}

			var conf = item as Conference;
			if (conf?.Activities != null) {
				_db.Table<ConferenceActivity> ().Delete (a => a.EventId == conf.EventId);
				foreach (var activity in conf.Activities) {
					activity.EventId = conf.EventId;
					SaveWithChildren (activity);
				}
			}

			var act = item as ConferenceActivity;
			if (act?.Questions != null) {
				_db.Table<SpeakerQuestion> ().Delete (q => q.ActivityId == act.ActivityId);
				foreach (var question in act.Questions) {
					question.ActivityId = act.ActivityId;
					Save (question);
				}
			}
		}
	}
}

/*
 * Connects to the SignalR notification hub and passes hub events on to the rest of the app through
 * MessagingCenter. The connection starts in the background, and the hub handlers are registered
 * only after a successful start. Events that belong to a conference other than the current one are
 * ignored. Dispose detaches the state handler and stops the connection. ApplicationContext then
 * replaces the service with a new instance.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Cytazo.Apps.Helpers;
using Xamarin.Forms;
using Cytazo.Apps.Models;
using Microsoft.AspNet.SignalR.Client.Transports;
using System.Linq;
using Microsoft.AspNet.SignalR.Client.Infrastructure;
using Refractored.XamForms.PullToRefresh;
using ModernHttpClient;

namespace Cytazo.Apps.Service
{
	public class SignalRService: ViewModelBase
	{
		public HubConnection connection { get; set; }
		/// <summary>
		/// This is the proxy for "SignalRNotificationHub", and Dispose sets it to null.
		/// </summary>
		IHubProxy _myHub;

		public SignalRService()
		{
			// StartConnection is async void, so the constructor returns before the connection is
			// up.
			StartConnection ();
		}

		async void StartConnection()
		{
			// The hub URL comes from the EVENTS_NOTIFY_URL environment variable, with a fixed
			// default when the variable is unset.
			connection = new HubConnection (System.Environment.GetEnvironmentVariable ("EVENTS_NOTIFY_URL") ?? "https://events-notify.example/");
			connection.EnsureReconnecting ();
			connection.StateChanged += Connection_StateChanged;

			_myHub = connection.CreateHubProxy ("SignalRNotificationHub");

			await Task.Run (async () => await ConnectRequest ());
		}

		private void RegisterMessages()
		{
			_myHub.On<EventQuestionMessage>("QuestionForAudienceMadeAvailable", (param) => {
				if (App.Context.CurrentConference.EventId != param.EventId) {
					return;
				} 

				// Searches the questions of every activity for the matching id. If the question is
				// found, it is marked available now (UTC), saved, and "QuestionAvailable" is sent.
				// If it is not in local data, "SyncEvent" is sent instead.
				var question = App.Context.CurrentConference.Activities.SelectMany (a => a.Questions).FirstOrDefault (q => q.ActivityQuestionForAudienceId == param.QuestionId);

				if (question != null) {
					question.AvailableFrom = DateTime.UtcNow;
					App.Context.Storage.UpsertWithChildren(question);
					MessagingCenter.Send(new ViewModelBase(), "QuestionAvailable");
				} else {
					MessagingCenter.Send(this, "SyncEvent");
				}	
			});

			_myHub.On<Comment> ("ActivityCommentCreated", (param) => {
				if (param.EventId == App.Context.CurrentConference.EventId) {
					MessagingCenter.Send<SignalRService, Comment> (this, "NewComment", param);
				}
			});

			// Edits reuse the "NewComment" message, so subscribers handle created and edited
			// comments the same way.
			_myHub.On<Comment> ("ActivityCommentEdited", (param) => {
				if (param.EventId == App.Context.CurrentConference.EventId) {
					MessagingCenter.Send<SignalRService, Comment> (this, "NewComment", param);
				}
			});

			_myHub.On<Comment> ("ActivityCommentDeleted", (param) => {
				if (param.EventId == App.Context.CurrentConference.EventId) {
					MessagingCenter.Send<SignalRService, Comment> (this, "CommentDeleted", param);
				}
			});
		}

		public async void Dispose()
		{
			await Task.Run (() => {
				if (connection != null && _myHub != null) {
					connection.StateChanged -= Connection_StateChanged;
					_myHub = null;
					// The connection is stopped with a 10 ms timeout before its reference is
					// cleared.
					connection.Stop (TimeSpan.FromMilliseconds(10));
					connection = null;
				}
			});
		}

		void Connection_StateChanged (StateChange e)
		{
			switch (e.NewState) {
			case ConnectionState.Connecting:

				break;
			case ConnectionState.Connected:

				break;
			case ConnectionState.Disconnected:

				break;
			case ConnectionState.Reconnecting:

				break;
			}
		}

		#region NET45 COMPAT
		async Task ConnectRequest()
		{
			// If Start faults, no handlers are registered and nothing here retries the connection.
			await connection.Start ().ContinueWith (task => {
				if (!task.IsFaulted) {
					RegisterMessages ();
				}				
			});
		}
		#endregion 
	}
}

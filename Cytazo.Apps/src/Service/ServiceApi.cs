/*
 * Wraps a single HttpClient to call a REST backend for an event app: favourites, ratings, activity
 * files, FAQ questions, accounts, profiles, visitors, comments and whole-event sync. Each request
 * method builds a URL by appending path segments to a base address, often taking the event id,
 * user id and bearer token from App.Context. It then sends one HttpRequestMessage with the shared
 * Cancellation token and maps the status code or JSON body to a result. Many catch blocks call
 * RenewHttpClient to swap in a new client before returning false, null or an error status, or
 * before rethrowing. The constructor calls RenewHttpClient, so _httpClient exists before any
 * request method runs.
 */
using System;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Cytazo.Apps.Models.Service;
using System.Threading.Tasks;
using Cytazo.Apps.Models;
using Xamarin.Forms;
using System.Linq;
using Cytazo.Apps.Service.Contracts;
using System.Threading;

namespace Cytazo.Apps.Service
{
	public class ServiceApi
	{
		/// <summary>
		/// Created once in the constructor and not replaced anywhere in this class. Every SendAsync
		/// passes its token, so cancelling it stops in-flight requests, and every later request
		/// receives a token that is already cancelled.
		/// </summary>
		public CancellationTokenSource Cancellation { get; private set; }

		/// <summary>
		/// Not readonly because RenewHttpClient replaces it after failures. Any request already
		/// awaiting the old instance keeps using that instance.
		/// </summary>
		private HttpClient _httpClient;
		/// <summary>
		/// Kept as a raw string. GetQuestions, GetProfile and GetVisitors append paths to it
		/// directly, while the other methods append to _httpClient.BaseAddress, which is the same
		/// value parsed by Uri.
		/// </summary>
		private readonly string _baseUrl;

		public ServiceApi (string baseUrl)
		{
			Cancellation = new CancellationTokenSource ();
			// Must be assigned before RenewHttpClient, because that method builds BaseAddress from
			// _baseUrl.
			_baseUrl = baseUrl;
			RenewHttpClient ();
		}

		/// <summary>
		/// Builds a new client for the current base URL. iOS uses the default handler, and other
		/// platforms use ModernHttpClient's NativeMessageHandler. A malformed _baseUrl makes new
		/// Uri throw, and the catch blocks pass that exception on to the caller.
		/// </summary>
		public void RenewHttpClient()
		{
			try
			{
				if (Device.OS == TargetPlatform.iOS)
				{
					_httpClient = new HttpClient () {
						BaseAddress = new Uri (_baseUrl)
					};
				}
				else {
					_httpClient = new HttpClient (new ModernHttpClient.
						NativeMessageHandler ()) {
						BaseAddress = new Uri (_baseUrl)
					};
				}

				// Applies to every request sent through this client. When a send runs past 30
				// seconds, SendAsync throws TaskCanceledException, and the calling method's catch
				// block handles it like any other failure.
				_httpClient.Timeout = TimeSpan.FromSeconds (30.0);

			} catch (TaskCanceledException)
			{
				throw;
			} catch (System.Net.WebException)
			{
				throw;
			} catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Marks or unmarks an activity as a favourite for the current user by sending PUT or
		/// DELETE to the same URL. For example, activityId "42" with isFav false sends DELETE to
		/// .../activities/42/favorite/{userId}. Only a 200 reply returns true. Any other status
		/// returns false without renewing the client, and an exception renews the client and
		/// returns false.
		/// </summary>
		public async Task<bool> SetFavourite (string activityId, bool isFav)
		{
			// BaseAddress is a Uri, so string concatenation uses its string form. The path is
			// joined with no separator, so the base must end with "/".
			var url = _httpClient.BaseAddress + "api/events/"
			          + App.Context.CurrentConference.EventId + "/activities/"
			          + activityId + "/favorite/" + App.Context.CurrentUser.UserId;
			
			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));

			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);

			message.RequestUri = new Uri (url);

			if (isFav == true) {
				message.Method = new HttpMethod ("PUT");
			} else {
				message.Method = new HttpMethod ("DELETE");
			}
			try {
				var response = await _httpClient.SendAsync (message, Cancellation.Token);

				if (((int) response.StatusCode) == 200) {
					// StatusCode: 200, Favorite Saved Successfully
					return true;
				} else {

					return false;
				}
			} catch (Exception) {
				RenewHttpClient ();

				return false;
			}
		}

		/// <summary>
		/// POSTs a JSON body holding only the rating to the activity's rating URL for the current
		/// user. Both 200 and 204 count as success. A 500 or any other status returns false, and a
		/// thrown exception also renews the client.
		/// </summary>
		internal async Task<bool> RateActivityAsUser (int rating, int activityId)
		{
			var url = _httpClient.BaseAddress + "api/events/" + App.Context.CurrentConference.EventId.ToString () + "/activities/" + activityId.ToString () + "/rating/" + App.Context.CurrentUser.UserId;

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));

			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);

			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("POST");
			message.Content = new StringContent (JsonConvert.SerializeObject (new RatingObject { Rating = rating }), Encoding.UTF8, "application/json");

			var result = new StatusResponse ();
		
			try {
			
				var response = await _httpClient.SendAsync (message, Cancellation.Token);

				// The body is read but not used by this method.
				var json = await response.Content.ReadAsStringAsync ();

				if (((int) response.StatusCode) == 204) {
					return true;
				}

				if (((int) response.StatusCode) == 200) {
					return true;
				}

				if (((int) response.StatusCode) == 500) {
					return false;
				}

			} catch (Exception) {
				RenewHttpClient ();

				return false;
			}

			return false;
		}

		/// <summary>
		/// Fetches an activity's file list without an Authorization header. The body is
		/// deserialized whatever the status, so a body that is not a JSON array throws inside the
		/// try. A network failure throws too, and both lead to a renewed client and a null result,
		/// which callers must handle.
		/// </summary>
		public async Task<System.Collections.Generic.List<ActivityFile>> GeFilesForActivity (string activityId)
		{
			var url = _httpClient.BaseAddress + "api/events/" + App.Context.CurrentConference.EventId.ToString () + "/activities/" + activityId + "/files";

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));

			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("GET");
			try {
			
				var response = await _httpClient.SendAsync (message, Cancellation.Token);


				var json = await response.Content.ReadAsStringAsync ();

				var item = JsonConvert.DeserializeObject<System.Collections.Generic.List<ActivityFile>> (json);

				return item;
			} catch (Exception) {
				RenewHttpClient ();

				return null;
			}
		}

		/// <summary>
		/// POSTs the whole QAItem, serialized as JSON, to the current event's FAQ endpoint with the
		/// bearer token. A thrown exception renews the client and returns false.
		/// </summary>
		internal async Task<bool> CreateFaq (Models.QAItem question)
		{
			var url = _httpClient.BaseAddress + "api/events/" + App.Context.CurrentConference.EventId.ToString () + "/faq";

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));

			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);

			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("POST");
			message.Content = new StringContent (JsonConvert.SerializeObject (question), Encoding.UTF8, "application/json");

			try {


				var response = await _httpClient.SendAsync (message, Cancellation.Token);

				var json = await response.Content.ReadAsStringAsync ();

				// Only 201 returns true; 500 and every other status return false.
				if (((int) response.StatusCode) == 201) {
					// 201, question was posted working.
					return true;
				}

				if (((int) response.StatusCode) == 500) {
					// 500, internal server error.
					return false;
				}

			} catch (Exception) {
				RenewHttpClient ();

				return false;
			}

			return false;
		}

		/// <summary>
		/// Loads the current event's FAQ list. A status other than 200 throws inside the try, so
		/// its own catch renews the client and rethrows. Any non-200 reply therefore both replaces
		/// the client and reaches the caller as an exception.
		/// </summary>
		internal async Task<System.Collections.Generic.List<Models.QAItem>> GetQuestions ()
		{
			var url = _baseUrl + "api/events/" + App.Context.CurrentConference.EventId.ToString () + "/faq";

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));

			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);

			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("GET");
			try {
			
				var result = await _httpClient.SendAsync (message, Cancellation.Token);

				if (((int) result.StatusCode) != 200) {
					throw new Exception ();
				}

				var json = await result.Content.ReadAsStringAsync ();
				var questions = JsonConvert.DeserializeObject<System.Collections.Generic.List<Models.QAItem>> (json);

				return questions;
			} catch (Exception ex) {
				RenewHttpClient ();

				throw ex;
			}
		}

		/// <summary>
		/// Generic POST with no Authorization header. The caller supplies the relative path and the
		/// raw JSON body, and the response body is deserialized into T whatever the status. Unlike
		/// most methods here, a failure is rethrown without renewing the client.
		/// </summary>
		protected async Task<T> Post<T> (string method, string requestData)
		{
			var url = _httpClient.BaseAddress.ToString () + method;

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("POST");
			message.Content = new StringContent (requestData, Encoding.UTF8, "application/json");

			try {
			
				var result = await _httpClient.SendAsync (message, Cancellation.Token);


				var json = await result.Content.ReadAsStringAsync ();


				return JsonConvert.DeserializeObject<T> (json);

			} catch (Exception ex) {

				throw ex;
			}
		}
	
		/// <summary>
		/// POSTs an answer to base + urlpart + eventId + "/" + questionId + "/answer". For example,
		/// urlpart "api/events/", eventId 7 and questionId 3 give .../api/events/7/3/answer. A 200
		/// reply maps to Ok, a 500 reply to AllreadyAnwered, and an exception to Error. Any other
		/// status keeps the StatusCode that a new StatusResponse starts with.
		/// </summary>
		protected async Task<StatusResponse> SendAnswerToServer (string urlpart, int eventId,
		                                                         int questionId, string requestData)
		{
			var url = _httpClient.BaseAddress.ToString () + urlpart + eventId.ToString () + "/" + questionId.ToString () + "/answer";

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));

			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);

			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("POST");
			message.Content = new StringContent (requestData, Encoding.UTF8, "application/json");

			// setup basic result to return.		
			var res = new StatusResponse ();

			try {

				var response = await _httpClient.SendAsync (message, Cancellation.Token);

				// The body is read but not inspected, because only the status code decides the
				// result.
				var json = await response.Content.ReadAsStringAsync ();
				if (((int) response.StatusCode) == 200) {
					res.StatusCode = StatusCode.Ok;
				}

				if (((int) response.StatusCode) == 500) {
					res.StatusCode = StatusCode.AllreadyAnwered;
				}

			} catch (Exception) {
				RenewHttpClient ();

				res.StatusCode = StatusCode.Error;
			}

			return res;
		}

		/// <summary>
		/// Registers an account by POSTing the caller's JSON without a bearer token. The body is
		/// parsed first, with ?? guarding a null result such as one from an empty body. On 200 that
		/// parsed object is replaced by a fresh one holding only StatusCode Ok. On any other status
		/// the parsed error body is kept and marked Error.
		/// </summary>
		protected async Task<RegisterAccountResponse> RegisterAccount (string method, string requestData)
		{
			var url = _httpClient.BaseAddress.ToString () + method;
		
			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("POST");
			message.Content = new StringContent (requestData, Encoding.UTF8, "application/json");

			try {
			
				var response = await _httpClient.SendAsync (message, Cancellation.Token);

				RegisterAccountResponse res;

				var json = await response.Content.ReadAsStringAsync ();
				res = JsonConvert.DeserializeObject<RegisterAccountResponse> (json) ?? new RegisterAccountResponse ();
				if (((int) response.StatusCode) == 200) {
					// 200, user was created.
					res = new RegisterAccountResponse ();
					res.StatusCode = StatusCode.Ok;
				} else {
					// other error.
					res.StatusCode = StatusCode.Error;
				}

				return res;
			} catch (Exception ex) {
				RenewHttpClient ();

				throw ex;
			}
		}

		/// <summary>
		/// Requests a token with a form-encoded password grant that carries the username and
		/// password. Unlike RegisterAccount, the deserialized fields are kept on both paths, and
		/// only StatusCode is set: Ok for 200 and Error otherwise. A failure renews the client and
		/// is rethrown.
		/// </summary>
		protected async Task<LoginResponse> Login (string method, string username, string password)
		{
			var url = _httpClient.BaseAddress.ToString () + method;

			// use formcoded, cause of Owin Oauth login function.
			var request = new HttpRequestMessage ();
			var content = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> ();
			content.Add (new System.Collections.Generic.KeyValuePair<string, string> ("grant_type", "password"));
			content.Add (new System.Collections.Generic.KeyValuePair<string, string> ("username", username));
			content.Add (new System.Collections.Generic.KeyValuePair<string, string> ("password", password));
			request.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			request.RequestUri = new Uri (url);
			request.Method = new HttpMethod ("POST");
			request.Content = new FormUrlEncodedContent (content);

			try {
				var response = await _httpClient.SendAsync (request, Cancellation.Token);

				LoginResponse res;

				var json = await response.Content.ReadAsStringAsync ();
				res = JsonConvert.DeserializeObject<LoginResponse> (json) ?? new LoginResponse ();
				if (((int) response.StatusCode) == 200) {
					// 200, user was logged in.
					res.StatusCode = StatusCode.Ok;
				} else {
					// other error.
					res.StatusCode = StatusCode.Error;
				}

				return res;
			} catch (Exception ex) {
				RenewHttpClient ();

				throw ex;
			}
		}

		protected async Task UploadProfilePic (byte[] imageData, string userId)
		{
			
		}

		/// <summary>
		/// Reads a user's profile without an Authorization header. The body is deserialized
		/// whatever the status, and a failure renews the client and rethrows.
		/// </summary>
		protected async Task<User> GetProfile (string userId)
		{
			// Like the other _baseUrl paths, this one relies on _baseUrl ending with "/".
			var url = _baseUrl + "api/account/" + userId + "/profile/";

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("GET");

			try {
			
				var result = await _httpClient.SendAsync (message, Cancellation.Token);


				var json = await result.Content.ReadAsStringAsync ();
				var user = JsonConvert.DeserializeObject<User> (json);

				return user;
			} catch (Exception ex) {
				RenewHttpClient ();
			
				throw ex;
			}
		}

		/// <summary>
		/// Creates a profile by POSTing the caller's JSON with the current user's bearer token,
		/// then returns the User deserialized from the reply whatever its status.
		/// </summary>
		protected async Task<User> CreateProfile (string userId, string requestData)
		{
			var url = _httpClient.BaseAddress.ToString () + "api/account/" + userId + "/profile/";

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));

			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);

			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("POST");
			message.Content = new StringContent (requestData, Encoding.UTF8, "application/json");
			try {
			
				var result = await _httpClient.SendAsync (message, Cancellation.Token);


				var json = await result.Content.ReadAsStringAsync ();
				var user = JsonConvert.DeserializeObject<User> (json);

				return user;
			} catch (Exception ex) {
				RenewHttpClient ();

				throw ex;
			}
		}

		/// <summary>
		/// Unlike most methods, takes the event id as a parameter rather than from App.Context. A
		/// non-200 reply throws inside the try, so the client is renewed and the exception reaches
		/// the caller.
		/// </summary>
		protected async Task<System.Collections.Generic.List<User>> GetVisitors (string eventId)
		{
			var url = _baseUrl + "api/events/" + eventId + "/users";

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);
			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("GET");
			try {
			
				var result = await _httpClient.SendAsync (message, Cancellation.Token);

				if (((int) result.StatusCode) != 200) {
					throw new Exception ();
				}

				var json = await result.Content.ReadAsStringAsync ();
				var user = JsonConvert.DeserializeObject<System.Collections.Generic.List<User>> (json);

				return user;
			} catch (Exception ex) {
				RenewHttpClient ();

				throw ex;
			}
		}

		/// <summary>
		/// Fetches a full Event from the caller's relative path, deserializes it on the thread pool
		/// via Task.Run, and stores the response ETag in model.Etag. SyncEvent later sends that
		/// value as If-None-Match. A non-200 reply throws, renews the client and rethrows.
		/// </summary>
		protected async Task<Event> Get (string method)
		{
			var url = _httpClient.BaseAddress.ToString () + method;

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("GET");
			try {
				var result = await _httpClient.SendAsync (message, Cancellation.Token);
				
				if (((int) result.StatusCode) != 200) {
					throw new Exception ();
				} else {
					var json = await result.Content.ReadAsStringAsync ();
					var model = await Task.Run<Event> (() => JsonConvert.DeserializeObject<Event> (json));
					// The header name is matched case-insensitively. If no ETag header exists,
					// FirstOrDefault yields a default pair with a null Value, so this line throws,
					// and the catch renews the client and rethrows.
					model.Etag = result.Headers.Where (x => x.Key.ToLower () == "etag").FirstOrDefault ().Value.FirstOrDefault ().ToString ();
					return model;
				}
			} catch (Exception ex) {
				RenewHttpClient ();

				throw ex;
			}
		}

		/// <summary>
		/// Uploads the avatar as multipart form data. The crop fields are all "0", and the image
		/// part is named {userId}.jpg with type image/jpg. The raw response body is returned as a
		/// string whatever the status, so callers get the server's reply text. Failures are
		/// rethrown without renewing the client.
		/// </summary>
		public async Task<string> UploadAvatar (byte[] data)
		{
			var url = _httpClient.BaseAddress + "api/account/" + App.Context.CurrentUser.UserId + "/profile/avatar";
			var responseUrl = "";
			HttpRequestMessage message = new HttpRequestMessage ();
			message.Method = new HttpMethod ("POST");
			message.RequestUri = new Uri (url);
			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);

			// A fixed multipart boundary string. It must not appear inside any part, including the
			// image bytes.
			MultipartFormDataContent multipartContent = new MultipartFormDataContent ("----Winning");
			multipartContent.Add (new StringContent ("0"), "crop[height]");
			multipartContent.Add (new StringContent ("0"), "crop[width]");
			multipartContent.Add (new StringContent ("0"), "crop[x]");
			multipartContent.Add (new StringContent ("0"), "crop[y]");
			var imageContent = new ByteArrayContent (data);

			multipartContent.Add (imageContent, "avatar", App.Context.CurrentUser.UserId + ".jpg");
			// ByteArrayContent carries no Content-Type of its own, so the header is added here.
			imageContent.Headers.Add ("Content-Type", "image/jpg");


			message.Content = multipartContent;

			try {
			
				// execute the request to upload image
				var result = await _httpClient.SendAsync (message, Cancellation.Token);

			
				var resultString = await result.Content.ReadAsStringAsync ();

				responseUrl = resultString;
			} catch (Exception ex) {
				throw ex;
			}

			return responseUrl;
		}

		/// <summary>
		/// Loads an activity's comments from the caller's relative path without a bearer token. A
		/// non-200 reply throws inside the try, which renews the client and rethrows.
		/// </summary>
		protected async Task<System.Collections.Generic.List<ActivityComment>> GetCommentsByActivityId (string method)
		{
			var url = _httpClient.BaseAddress.ToString () + method;

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("GET");
			try {
			
				var result = await _httpClient.SendAsync (message, Cancellation.Token);


				if (((int) result.StatusCode) != 200) {
					// use could not be authenticated here, throw exception
					throw new Exception ();
				}

				var json = await result.Content.ReadAsStringAsync ();

				var comments = JsonConvert.DeserializeObject<System.Collections.Generic.List<ActivityComment>> (json);

				return comments;
			} catch (Exception ex) {
				RenewHttpClient ();

				throw ex;
			}
		}

		/// <summary>
		/// Fetches one comment of the current event with the bearer token. The body is deserialized
		/// whatever the status, and a failure renews the client and returns null.
		/// </summary>
		public async Task<ActivityComment> GetSingleComment (string activityId, string commentId)
		{
			var url = _httpClient.BaseAddress + "api/events/" + App.Context.CurrentConference.EventId.ToString () + "/activities/" + activityId + "/comments/" + commentId;

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));

			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);

			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("GET");
			try {
			
				var response = await _httpClient.SendAsync (message, Cancellation.Token);


				var json = await response.Content.ReadAsStringAsync ();

				var item = JsonConvert.DeserializeObject<ActivityComment> (json);

				return item;
			} catch (Exception) {
				RenewHttpClient ();

				return null;
			}
		}

		/// <summary>
		/// POSTs a JSON body holding only the email to the forgot-password endpoint. Only 200
		/// returns true, and an exception also renews the client.
		/// </summary>
		public async Task<bool> ResetPassword (string email)
		{
			var url = _httpClient.BaseAddress.ToString () + "api/account/forgotpassword";

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("POST");
			message.Content = new StringContent (JsonConvert.SerializeObject (new ResetPassword { Email = email }), Encoding.UTF8, "application/json");

			try {
			
				var response = await _httpClient.SendAsync (message, Cancellation.Token);

				if (((int) response.StatusCode) == 200) {
					return true;
				}


				return false;
			} catch (Exception) {
				RenewHttpClient ();

				return false;
			}
		}

		/// <summary>
		/// POSTs a new comment from the caller's path and JSON with the bearer token, then returns
		/// the comment deserialized from the reply. A failure renews the client and rethrows.
		/// </summary>
		protected async Task<ActivityComment> PostComment (string method, string requestData)
		{
			var url = _httpClient.BaseAddress.ToString () + method;

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));

			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);

			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("POST");
			message.Content = new StringContent (requestData, Encoding.UTF8, "application/json");

			try {
			
				var result = await _httpClient.SendAsync (message, Cancellation.Token);


				var json = await result.Content.ReadAsStringAsync ();

				return JsonConvert.DeserializeObject<ActivityComment> (json);
			} catch (Exception ex) {
				RenewHttpClient ();

				throw ex;
			}
		}

		/// <summary>
		/// Sends DELETE to the same comment URL that GetSingleComment and EditComment use. A thrown
		/// exception renews the client and returns false.
		/// </summary>
		public async Task<bool> DeleteComment (string activityId, string commentId)
		{
			var url = _httpClient.BaseAddress + "api/events/" + App.Context.CurrentConference.EventId.ToString () + "/activities/" + activityId + "/comments/" + commentId;

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);
			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("DELETE");
			try {
			
				var response = await _httpClient.SendAsync (message, Cancellation.Token);


				// Only a success status counts as deleted.
				return response.IsSuccessStatusCode;
			} catch (Exception) {
				RenewHttpClient ();

				return false;
			}
		}

		/// <summary>
		/// Replaces a comment's text with PUT, using a body that holds only the new text. It
		/// returns the deserialized reply whatever the status.
		/// </summary>
		public async Task<ActivityComment> EditComment (string activityId, string commentId, string comment)
		{
			var url = _httpClient.BaseAddress + "api/events/" + App.Context.CurrentConference.EventId.ToString () + "/activities/" + activityId + "/comments/" + commentId;

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));

			message.Headers.Add ("Authorization", "Bearer " + App.Context.CurrentUser.Token);

			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("PUT");
			message.Content = new StringContent (JsonConvert.SerializeObject (new PostComment { Comment = comment }), Encoding.UTF8, "application/json");

			try {
			
				var result = await _httpClient.SendAsync (message, Cancellation.Token);


				// read all to avoid reading all sync
				var json = await result.Content.ReadAsStringAsync ();

				var comments = JsonConvert.DeserializeObject<ActivityComment> (json);

				return comments;
			} catch (Exception ex) {
				RenewHttpClient ();

				throw ex;
			}
		}
	
		/// <summary>
		/// Performs a conditional GET using the ETag stored on the current conference. If the
		/// server still holds that version, it answers 304, and the result holds an Event with only
		/// its Etag set and StatusCode NotModified. A 200 reply returns the full event with its new
		/// Etag and StatusCode Ok. Any other status throws. Unlike most methods, a failure is
		/// rethrown without renewing the client.
		/// </summary>
		protected async Task<EventResult> SyncEvent (string method)
		{
			var url = _httpClient.BaseAddress.ToString () + method;

			HttpRequestMessage message = new HttpRequestMessage ();
			message.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			// TryAddWithoutValidation sends the stored ETag as it is, even when its format would
			// fail the typed header parser.
			message.Headers.TryAddWithoutValidation ("If-None-Match", App.Context.CurrentConference.Etag);
			message.RequestUri = new Uri (url);
			message.Method = new HttpMethod ("GET");
			try {
			
				var response = await _httpClient.SendAsync (message, Cancellation.Token);

				if (((int) response.StatusCode) == 304) {
					// changed header etag, etag has not been changed on the server.
					return new EventResult { Event = new Event { Etag = response.Headers.Where (x => x.Key.ToLower () == "etag").FirstOrDefault ().Value.FirstOrDefault ().ToString () }, StatusCode = StatusCode.NotModified };
				} else if (((int) response.StatusCode) == 200) {
					// changed header etag, we got some data.
					var json = await response.Content.ReadAsStringAsync ();
					var model = JsonConvert.DeserializeObject<Event> (json);
					model.Etag = response.Headers.Where (x => x.Key.ToLower () == "etag").FirstOrDefault ().Value.FirstOrDefault ().ToString ();
					return new EventResult { Event = model, StatusCode = StatusCode.Ok };
				} else {
					// use could not be authenticated here, throw exception
					throw new Exception ();
				}
			} catch (Exception ex) {
				// something wierd happend.
				throw ex;
			}
		}

		public void Dispose ()
		{
		}

	
	}
}

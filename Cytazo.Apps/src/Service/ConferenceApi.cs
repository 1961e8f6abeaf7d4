/*
 * Wraps base-class server calls for a conference app, building request paths from event and
 * activity ids and serializing request bodies to JSON with Json.NET. Some methods turn any
 * exception into a result object marked StatusCode.Error or into false. Others let exceptions
 * reach the caller, so callers must handle both styles. Comment, answer and PostComment calls read
 * App.Context.CurrentConference.EventId, so a current conference must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using Cytazo.Apps.Service.Contracts;
using System.Net.Http.Headers;
using Cytazo.Apps.Models;
using Cytazo.Apps.Models.Service;

namespace Cytazo.Apps.Service
{
    public class ConferenceApi :ServiceApi
    {
        public string UrlPart { get; set; }

        public ConferenceApi(string baseUrl) : base(baseUrl)
        {
        }

        /// <summary>
        /// Fetches the event at api/events/{id} (for example "42" gives api/events/42) and converts
        /// it with Event.ToLocal. A failure in either the request or the conversion returns an
        /// empty Conference marked Error instead of throwing, so callers check StatusCode.
        /// </summary>
        public async Task<Conference> Get(string conferenceId)
        {
            try
            {
                var conference = await base.Get($"api/events/{conferenceId}"); 
                var result = Event.ToLocal(conference);
                result.StatusCode = StatusCode.Ok;
                 return result;
            }
            catch (Exception)
            {
                return new Conference() { StatusCode = StatusCode.Error };
            }

        }

        public async Task<string> UploadAvatarImage(byte[] data)
        {
            try
            {
                var result = await UploadAvatar(data);
                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// False covers both a server refusal and an exception, so callers cannot tell the two
        /// apart.
        /// </summary>
        public async Task<bool> CreateFaq(QAItem question)
        {
            try
            {
                var result = await base.CreateFaq(question);
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The path nests the activity under the current conference's EventId, so this needs
        /// CurrentConference to be non-null. Exceptions are not caught here.
        /// </summary>
        public async Task<List<ActivityComment>> GetCommentsForActivity(string activityId)
        {
            var result = await GetCommentsByActivityId($"api/events/{App.Context.CurrentConference.EventId}/activities/{activityId}/comments");
            return result;
        }

        public async Task<User> GetUserProfile(string userId)
        {
            var result = await GetProfile(userId);
            return result;
        }

        public async Task<User> CreateEditUserProfile(string userId, string requestData)
        {
            try
            {
                var result = await CreateProfile(userId, requestData);
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same api/events/{id} path as Get but returns an EventResult. Any failure
        /// becomes an EventResult marked Error.
        /// </summary>
        public async Task<EventResult> SyncEvent(string conferenceId)
        {
            try
            {
                var result = await base.SyncEvent($"api/events/{conferenceId}");
                return result;
            }
            catch (Exception)
            {
                return new EventResult(){StatusCode = StatusCode.Error};
            }
        }

        internal async Task<List<QAItem>> GetQuestions()
        {
            try
            {
                var result = await base.GetQuestions();
                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public async Task<List<User>> GetUsers(string eventId)
        {
            var result = await GetVisitors(eventId);
            return result;
        }

        /// <summary>
        /// The body is the JSON form of data, posted under the current conference's activity path.
        /// Errors propagate to the caller, unlike in Get.
        /// </summary>
        public async Task<ActivityComment> PostComment(string activityId, PostComment data)
        {
            try
            {
                var result = await PostComment($"api/events/{App.Context.CurrentConference.EventId}/activities/{activityId}/comments", JsonConvert.SerializeObject(data));
                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// An exception gives false, the same value as an unsuccessful rating.
        /// </summary>
        public async Task<bool> RateActivity(int rating, int activityId)
        {
            try
            {
                var result = await RateActivityAsUser(rating, activityId);
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Passes the route prefix, current event id and question id separately to the base method,
        /// along with the serialized answer. There is no catch, so failures propagate.
        /// </summary>
        public async Task<StatusResponse> SendAnswer(ActivityQuestionForAudienceAnswerEditModel answer)
        {
            var result = await SendAnswerToServer("api/ActivityQuestionForAudience/"
                , App.Context.CurrentConference.EventId
                , answer.ActivityQuestionForAudienceId,
                JsonConvert.SerializeObject(answer));
            return result;
        }

        /// <summary>
        /// Requests the "token" endpoint. On any exception it returns an Error response whose
        /// error_description can be shown directly.
        /// </summary>
        public async Task<LoginResponse> Login(string username, string password)
        {
            try
            {
                var response = await Login("token", username, password);
                return response;
            }
            catch (Exception)
            {
                return new LoginResponse() { StatusCode = StatusCode.Error, error_description = "No contact with server" };
            }
        }

        public async Task<RegisterAccountResponse> RegisterAccount(CytazoUser user)
        {
            try
            {
                // The anonymous object limits the request body to Email, Password and
                // ConfirmPassword, so no other CytazoUser fields are sent.
                var response = await RegisterAccount("api/Account/Register", JsonConvert.SerializeObject(new
                {
                    user.Email,
                    user.Password,
                    user.ConfirmPassword
                }));
                return response;
            }
            catch (Exception)
            {
                // On failure the message goes into the Email array of an Error response.
                return new RegisterAccountResponse() { StatusCode = StatusCode.Error, Email = new[] { "No contact with server" } };
            }
        }

    }
}

// Stands in for the conference web service (ASP.NET Web API with OWIN OAuth bearer tokens) that ServiceApi and
// ConferenceApi call. State lives in memory; the events are read at start from a JSON file.
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;

namespace EventsServer;

public static class Program
{
	public static void Main(string[] args) => Build(args).Run();

	/// <summary>Builds the server from the same arguments as Main (--urls, --events); start it with StartAsync or Run.</summary>
	public static WebApplication Build(string[] args)
	{
		var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ApplicationName = typeof(Program).Assembly.GetName().Name });
		builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
		builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
		var app = builder.Build();
		var s = new Store(app.Configuration["events"] ?? Environment.GetEnvironmentVariable("EVENTS_FILE") ?? Path.Combine(AppContext.BaseDirectory, "events.json"));
		var hub = new Hub(app.Lifetime.ApplicationStopping);

		app.UseRouting();
		hub.Map(app);
		// Every failed sign-in check below returns this bare 401 with no body, whereas Web API's
		// Authorize attribute sends a JSON Message with its 401.
		var unauthorized = Results.Unauthorized();

		app.MapPost("token", async (HttpRequest r) => {
			var form = await r.ReadFormAsync();
			lock (s.Lock)
			{
				var user = s.Users.FirstOrDefault(u => string.Equals(u.Email, form["username"], StringComparison.OrdinalIgnoreCase) && u.Password == form["password"].ToString());
				// Any grant_type other than password gets invalid_grant here, whereas the OWIN
				// authorization server answers an unknown grant type with unsupported_grant_type.
				if (form["grant_type"] != "password" || user == null)
					return Results.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, statusCode: 400);
				var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
				s.Tokens[token] = (user.Id, DateTime.UtcNow.AddDays(1));
				return Results.Json(new { access_token = token, token_type = "bearer", expires_in = 86400, userName = user.Email, userId = user.Id });
			}
		});

		app.MapPost("api/Account/Register", (RegisterModel m) => {
			var errors = new Dictionary<string, object> { ["Message"] = "The request is invalid." };
			lock (s.Lock)
			{
				if (string.IsNullOrWhiteSpace(m.Email))
					errors["Email"] = new[] { "The Email field is required." };
				else if (!new EmailAddressAttribute().IsValid(m.Email))
					errors["Email"] = new[] { "The Email field is not a valid e-mail address." };
				else if (s.Users.Any(u => string.Equals(u.Email, m.Email, StringComparison.OrdinalIgnoreCase)))
					errors["Email"] = new[] { $"Email '{m.Email}' is already taken." };
				if (string.IsNullOrEmpty(m.Password))
					errors["Password"] = new[] { "The Password field is required." };
				else if (m.Password.Length < 6)
					errors["Password"] = new[] { "The Password must be at least 6 characters long." };
				if (m.Password != m.ConfirmPassword)
					errors["ConfirmPassword"] = new[] { "The password and confirmation password do not match." };
				if (errors.Count > 1)
					return Results.Json(errors, statusCode: 400);
				s.Users.Add(new Account { Email = m.Email!, Password = m.Password! });
				return Results.Json(new { });
			}
		});

		app.MapPost("api/account/forgotpassword", (RegisterModel m) => {
			lock (s.Lock)
				return s.Users.Any(u => string.Equals(u.Email, m.Email, StringComparison.OrdinalIgnoreCase)) ? Results.Ok() : Results.BadRequest();
		});

		app.MapGet("api/account/{userId}/profile", (string userId) => {
			lock (s.Lock)
				return s.Users.FirstOrDefault(u => u.Id == userId) is { } user ? Results.Json(user.Json()) : Results.NotFound();
		});

		app.MapPost("api/account/{userId}/profile", (string userId, ProfileModel m, HttpRequest r) => {
			if (s.User(r) is not { } me || me.Id != userId)
				return unauthorized;
			lock (s.Lock)
			{
				(me.Name, me.Company, me.Title) = (m.Name, m.Company, m.Title);
				return Results.Json(me.Json());
			}
		});

		app.MapPost("api/account/{userId}/profile/avatar", async (string userId, HttpRequest r) => {
			if (s.User(r) is not { } me || me.Id != userId)
				return unauthorized;
			if ((await r.ReadFormAsync()).Files["avatar"] is not { } file)
				return Results.BadRequest();
			using var data = new MemoryStream();
			await file.CopyToAsync(data);
			lock (s.Lock)
			{
				me.Avatar = data.ToArray();
				me.AvatarUrl = $"{Base(r)}avatars/{me.Id}/{++me.AvatarVersion}.jpg";
				return Results.Text(me.AvatarUrl);
			}
		});

		app.MapGet("avatars/{userId}/{name}", (string userId) => {
			lock (s.Lock)
				return s.Users.FirstOrDefault(u => u.Id == userId)?.Avatar is { } avatar ? Results.Bytes(avatar, "image/jpeg") : Results.NotFound();
		});

		app.MapGet("api/events/{id:int}", (int id, HttpRequest r, HttpResponse response) => {
			lock (s.Lock)
			{
				if (!s.Events.TryGetValue(id, out var e))
					return Results.NotFound();
				var json = e.ToJsonString(Store.Raw);
				var etag = "\"" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(json)))[..32].ToLowerInvariant() + "\"";
				response.Headers.ETag = etag;
				return r.Headers.IfNoneMatch.ToString().Trim('"') == etag.Trim('"') ? Results.StatusCode(304) : Results.Text(json, "application/json");
			}
		});

		app.MapGet("api/events/{id:int}/users", (int id, HttpRequest r) => {
			// The other visitors: every account but the one that asks.
			if (s.User(r) is not { } me)
				return unauthorized;
			lock (s.Lock)
				return s.Events.ContainsKey(id) ? Results.Json(s.Users.Where(u => u != me).Select(u => u.Json()).ToList()) : Results.NotFound();
		});

		const string activity = "api/events/{id:int}/activities/{aid:int}";
		app.MapMethods(activity + "/favorite/{userId}", ["PUT", "DELETE"], (int id, int aid, string userId, HttpRequest r) => {
			if (s.User(r) is not { } me || me.Id != userId)
				return unauthorized;
			lock (s.Lock)
			{
				if (s.Activity(id, aid) == null)
					return Results.NotFound();
				if (r.Method == "PUT")
					s.Favorites.Add((id, aid, userId));
				else
					s.Favorites.Remove((id, aid, userId));
				return Results.Ok();
			}
		});

		app.MapPost(activity + "/rating/{userId}", (int id, int aid, string userId, RatingModel m, HttpRequest r) => {
			if (s.User(r) is not { } me || me.Id != userId)
				return unauthorized;
			lock (s.Lock)
			{
				if (s.Activity(id, aid) == null)
					return Results.NotFound();
				s.Ratings[(id, aid, userId)] = m.Rating;
				return Results.Ok();
			}
		});

		app.MapGet(activity + "/files", (int id, int aid, HttpRequest r) => {
			lock (s.Lock)
			{
				if (s.Activity(id, aid) == null)
					return Results.NotFound();
				return Results.Json(s.Files.GetValueOrDefault((id, aid), []).Select((f, i) => new {
					Name = (string?)f["Name"], Url = $"{Base(r)}files/{id}/{aid}/{i}/{Uri.EscapeDataString((string?)f["Name"] ?? "")}" }).ToList());
			}
		});

		app.MapGet("files/{id:int}/{aid:int}/{index:int}/{name}", (int id, int aid, int index, string name) => {
			JsonObject? f;
			lock (s.Lock)
				f = s.Files.GetValueOrDefault((id, aid))?.ElementAtOrDefault(index);
			if (f == null)
				return Results.NotFound();
			if (!new FileExtensionContentTypeProvider().TryGetContentType(name, out var type))
				type = "application/octet-stream";
			return f["Path"] is { } path ? Results.File(Path.GetFullPath(Path.Combine(s.Dir, (string)path!)), type, name)
				: Results.Bytes(Encoding.UTF8.GetBytes((string?)f["Content"] ?? ""), type, name);
		});

		app.MapGet("api/events/{id:int}/faq", (int id, HttpRequest r) => {
			if (s.User(r) == null)
				return unauthorized;
			lock (s.Lock)
				return s.Events.ContainsKey(id) ? Results.Json(s.Faqs.Where(f => f.EventId == id).ToList()) : Results.NotFound();
		});

		app.MapPost("api/events/{id:int}/faq", (int id, FaqModel m, HttpRequest r) => {
			if (s.User(r) == null)
				return unauthorized;
			lock (s.Lock)
			{
				if (!s.Events.ContainsKey(id))
					return Results.NotFound();
				var item = new FaqItem(s.Faqs.Count + 1, m.Question, null, DateTimeOffset.UtcNow, 0) { EventId = id };
				s.Faqs.Add(item);
				return Results.Json(item, statusCode: 201);
			}
		});

		const string comments = activity + "/comments";
		app.MapGet(comments, (int id, int aid) => {
			lock (s.Lock)
				return s.Activity(id, aid) == null ? Results.NotFound()
					: Results.Json(s.Comments.Where(c => c.EventId == id && c.ActivityId == aid).Select(s.Json).ToList());
		});

		app.MapGet(comments + "/{cid}", (int id, int aid, string cid, HttpRequest r) => {
			if (s.User(r) == null)
				return unauthorized;
			lock (s.Lock)
				return s.Comment(id, aid, cid) is { } c ? Results.Json(s.Json(c)) : Results.NotFound();
		});

		app.MapPost(comments, (int id, int aid, CommentModel m, HttpRequest r) => {
			if (s.User(r) is not { } me)
				return unauthorized;
			lock (s.Lock)
			{
				if (s.Activity(id, aid) == null)
					return Results.NotFound();
				var c = new CommentItem { EventId = id, ActivityId = aid, Comment = m.Comment, UserId = me.Id };
				s.Comments.Add(c);
				hub.Send("ActivityCommentCreated", new { EventId = id, ActivityId = aid, CommentId = c.Id });
				return Results.Json(s.Json(c));
			}
		});

		app.MapPut(comments + "/{cid}", (int id, int aid, string cid, CommentModel m, HttpRequest r) => {
			if (s.User(r) is not { } me)
				return unauthorized;
			lock (s.Lock)
			{
				if (s.Comment(id, aid, cid) is not { } c)
					return Results.NotFound();
				if (c.UserId != me.Id)
					return Results.StatusCode(403);
				c.Comment = m.Comment;
				hub.Send("ActivityCommentEdited", new { EventId = id, ActivityId = aid, CommentId = c.Id });
				return Results.Json(s.Json(c));
			}
		});

		app.MapDelete(comments + "/{cid}", (int id, int aid, string cid, HttpRequest r) => {
			if (s.User(r) is not { } me)
				return unauthorized;
			lock (s.Lock)
			{
				if (s.Comment(id, aid, cid) is not { } c)
					return Results.NotFound();
				if (c.UserId != me.Id)
					return Results.StatusCode(403);
				s.Comments.Remove(c);
				hub.Send("ActivityCommentDeleted", new { EventId = id, ActivityId = aid, CommentId = c.Id });
				return Results.Ok();
			}
		});

		app.MapPost("api/ActivityQuestionForAudience/{id:int}/{qid:int}/answer", (int id, int qid, AnswerModel m, HttpRequest r) => {
			if (s.User(r) is not { } me)
				return unauthorized;
			lock (s.Lock)
			{
				if (s.Question(id, qid) == null)
					return Results.NotFound();
				return s.Answers.TryAdd((id, qid, me.Id), m) ? Results.Ok() : Results.StatusCode(500);
			}
		});

		// The organisers' tool: open a question, or add one opened at once, and tell every app.
		app.MapPost("admin/events/{id:int}/questions/{qid:int}/open", (int id, int qid) => {
			lock (s.Lock)
			{
				if (s.Question(id, qid) is not { } q)
					return Results.NotFound();
				q["AvailableFrom"] = DateTime.UtcNow.ToString("o");
				hub.Send("QuestionForAudienceMadeAvailable", new { EventId = id, QuestionId = qid });
				return Results.Text(q.ToJsonString(Store.Raw), "application/json");
			}
		});

		app.MapPost("admin/events/{id:int}/activities/{aid:int}/questions", async (int id, int aid, HttpRequest r) => {
			var q = (await JsonNode.ParseAsync(r.Body))!.AsObject();
			lock (s.Lock)
			{
				if (s.Activity(id, aid) is not { } a)
					return Results.NotFound();
				var all = s.Events.Values.SelectMany(Store.Questions).ToList();
				var qid = all.Select(x => (int)x["ActivityQuestionForAudienceId"]!).DefaultIfEmpty(0).Max() + 1;
				var altId = all.SelectMany(Store.Alternatives).Select(x => (int)x["ActivityQuestionForAudienceAlternativeId"]!).DefaultIfEmpty(0).Max();
				q["ActivityQuestionForAudienceId"] = qid;
				foreach (var alt in Store.Alternatives(q))
					alt["ActivityQuestionForAudienceAlternativeId"] = ++altId;
				q["AvailableFrom"] = DateTime.UtcNow.ToString("o");
				(a["Questions"] ??= new JsonArray()).AsArray().Add(q);
				hub.Send("QuestionForAudienceMadeAvailable", new { EventId = id, QuestionId = qid });
				return Results.Text(q.ToJsonString(Store.Raw), "application/json");
			}
		});

		// What the server stores, for tests to check.
		app.MapGet("admin/events/{id:int}/favorites", (int id) => {
			lock (s.Lock)
				return Results.Json(s.Favorites.Where(f => f.Event == id).Select(f => new { UserId = f.User, ActivityId = f.Activity }).ToList());
		});
		app.MapGet("admin/events/{id:int}/ratings", (int id) => {
			lock (s.Lock)
				return Results.Json(s.Ratings.Where(f => f.Key.Event == id).Select(f => new { UserId = f.Key.User, ActivityId = f.Key.Activity, Rating = f.Value }).ToList());
		});
		return app;
	}

	static string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}{r.PathBase}/";
}

record RegisterModel(string? Email, string? Password, string? ConfirmPassword);
record ProfileModel(string? Name, string? Company, string? Title);
record RatingModel(int Rating);
record FaqModel(string? Question);
record CommentModel(string? Comment);
record AnswerModel(int ActivityQuestionForAudienceId, List<int>? ActivityQuestionForAudienceAlternativeIds, string? Comment);
record FaqItem(int Id, string? Question, string? Answer, DateTimeOffset Created, int Rating)
{
	[System.Text.Json.Serialization.JsonIgnore] public int EventId { get; init; }
}

sealed class Account
{
	public string Id { get; } = Guid.NewGuid().ToString();
	public string Email = "", Password = "";
	public string? Name, Company, Title, AvatarUrl;
	public byte[]? Avatar;
	public int AvatarVersion;

	public object Json() => new { Id, Email, Name, Company, Title, AvatarUrl };
}

sealed class CommentItem
{
	public string Id { get; } = Guid.NewGuid().ToString();
	public int EventId, ActivityId;
	public string? Comment;
	public DateTimeOffset Created = DateTimeOffset.UtcNow;
	public string UserId = "";
}

/// <summary>Everything the server holds; callers take Lock around every use.</summary>
sealed class Store
{
	public static readonly JsonSerializerOptions Raw = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	public readonly object Lock = new();
	public readonly string Dir;
	public readonly Dictionary<int, JsonObject> Events = new();
	/// <summary>Per (event, activity): { Name, Path (beside the events file) or Content (the text itself) }.</summary>
	public readonly Dictionary<(int, int), List<JsonObject>> Files = new();
	public readonly List<Account> Users = new();
	public readonly Dictionary<string, (string UserId, DateTime Expires)> Tokens = new();
	public readonly HashSet<(int Event, int Activity, string User)> Favorites = new();
	public readonly Dictionary<(int Event, int Activity, string User), int> Ratings = new();
	public readonly List<FaqItem> Faqs = new();
	public readonly List<CommentItem> Comments = new();
	public readonly Dictionary<(int Event, int Question, string User), AnswerModel> Answers = new();

	public Store(string file)
	{
		Dir = Path.GetDirectoryName(Path.GetFullPath(file))!;
		foreach (var e in JsonNode.Parse(File.ReadAllText(file))!.AsArray().OfType<JsonObject>())
		{
			foreach (var a in Items(e, "Activities"))
				if (a.Remove("Files", out var files))
					Files[((int)e["EventId"]!, (int)a["ActivityId"]!)] = files!.AsArray().OfType<JsonObject>().ToList();
			Events[(int)e["EventId"]!] = e;
		}
	}

	static IEnumerable<JsonObject> Items(JsonNode parent, string name) => parent[name]?.AsArray().OfType<JsonObject>() ?? [];
	public static IEnumerable<JsonObject> Questions(JsonObject e) => Items(e, "Activities").SelectMany(a => Items(a, "Questions"));
	public static IEnumerable<JsonObject> Alternatives(JsonObject q) => Items(q, "Alternatives");

	public Account? User(HttpRequest r)
	{
		var header = r.Headers.Authorization.ToString();
		lock (Lock)
			return header.StartsWith("Bearer ") && Tokens.TryGetValue(header[7..], out var t) && t.Expires > DateTime.UtcNow
				? Users.FirstOrDefault(u => u.Id == t.UserId) : null;
	}

	public JsonObject? Activity(int id, int aid) =>
		Events.TryGetValue(id, out var e) ? Items(e, "Activities").FirstOrDefault(a => (int)a["ActivityId"]! == aid) : null;

	public JsonObject? Question(int id, int qid) =>
		Events.TryGetValue(id, out var e) ? Questions(e).FirstOrDefault(q => (int)q["ActivityQuestionForAudienceId"]! == qid) : null;

	public CommentItem? Comment(int id, int aid, string cid) =>
		Comments.FirstOrDefault(c => c.EventId == id && c.ActivityId == aid && c.Id == cid);

	public object Json(CommentItem c)
	{
		var u = Users.First(x => x.Id == c.UserId);
		return new { c.Id, c.ActivityId, c.Comment, c.Created, User = new { u.Id, u.Name, u.AvatarUrl } };
	}
}

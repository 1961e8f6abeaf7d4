// Stands in for the SignalR 2 server (Microsoft.AspNet.SignalR) hosting SignalRNotificationHub, long polling only.
using System.Text.Json;

namespace EventsServer;

/// <summary>
/// Every message goes to every connection: each reads the one list from its own cursor (the messageId it polls with).
/// </summary>
sealed class Hub(CancellationToken stopping)
{
	readonly List<string> _messages = new();
	TaskCompletionSource _added = new(TaskCreationOptions.RunContinuationsAsynchronously);

	public void Send(string method, object argument)
	{
		var message = JsonSerializer.Serialize(new { H = "SignalRNotificationHub", M = method, A = new[] { argument } });
		lock (_messages)
		{
			_messages.Add(message);
			_added.SetResult();
			_added = new(TaskCreationOptions.RunContinuationsAsynchronously);
		}
	}

	public void Map(WebApplication app)
	{
		var hub = app.MapGroup("signalr");
		hub.MapGet("negotiate", () => Results.Json(new {
			Url = "/signalr", ConnectionToken = Guid.NewGuid().ToString("N"), ConnectionId = Guid.NewGuid().ToString(),
			KeepAliveTimeout = (double?)null, DisconnectTimeout = 30.0, ConnectionTimeout = 110.0, TryWebSockets = false,
			ProtocolVersion = "1.5", TransportConnectTimeout = 5.0, LongPollDelay = 0.0 }));
		// Only long polling is served: a refused serverSentEvents connect makes the client fall back to it.
		hub.MapMethods("connect", ["GET", "POST"], (HttpRequest r) =>
			r.Query["transport"] == "longPolling" ? Reply(int.MaxValue, true) : Results.BadRequest());
		hub.MapGet("start", () => Results.Json(new { Response = "started" }));
		hub.MapGet("ping", () => Results.Json(new { Response = "pong" }));
		hub.MapPost("abort", () => Results.Ok());
		hub.MapPost("poll", Poll);
		hub.MapPost("reconnect", Poll);
	}

	/// <summary>Answers at once when messages lie past the cursor, else waits up to 10 s for one.</summary>
	async Task<IResult> Poll(HttpRequest r)
	{
		int.TryParse(r.Query["messageId"], out var cursor);
		using var wait = CancellationTokenSource.CreateLinkedTokenSource(r.HttpContext.RequestAborted, stopping);
		wait.CancelAfter(TimeSpan.FromSeconds(10));
		while (true)
		{
			Task added;
			lock (_messages)
			{
				if (cursor < _messages.Count || wait.IsCancellationRequested)
					return Reply(cursor, false);
				added = _added.Task;
			}
			await Task.WhenAny(added, Task.Delay(Timeout.Infinite, wait.Token));
		}
	}

	/// <summary>The messages after the cursor (none past the end, as after a restart) and the new cursor.</summary>
	IResult Reply(int cursor, bool initialized)
	{
		lock (_messages)
		{
			var sent = string.Join(",", _messages.Skip(Math.Min(cursor, _messages.Count)));
			return Results.Text($"{{\"C\":\"{_messages.Count}\",{(initialized ? "\"S\":1," : "")}\"M\":[{sent}]}}", "application/json");
		}
	}
}

// Stands in for AndHUD (AndroidHUD): the loading/progress HUD and toasts, recorded instead of drawn.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.Content;

namespace AndroidHUD
{
	public enum MaskType
	{
		None = 1,
		Clear,
		Black
	}

	// One HUD showing: its text, its progress (-1 none) and whether it is a toast.
	public class HudShow
	{
		public string Status { get; internal set; }
		public int Progress { get; internal set; }
		public bool IsToast { get; internal set; }
	}

	public class AndHUD
	{
		public static AndHUD Shared { get; } = new AndHUD();

		// Every HUD shown, in order.
		public static ConcurrentQueue<HudShow> Shown { get; } = new ConcurrentQueue<HudShow>();

		Timer _timeout;

		// What is on screen now (null once dismissed or timed out).
		public HudShow Current { get; private set; }

		public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null)
			=> Display(new HudShow { Status = status, Progress = progress }, timeout);

		public void ShowToast(Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, bool centered = true, Action clickCallback = null, Action cancelCallback = null)
			=> Display(new HudShow { Status = status, Progress = -1, IsToast = true }, timeout);

		public void Dismiss(Context context = null)
		{
			lock (this)
			{
				_timeout?.Dispose();
				Current = null;
			}
		}

		void Display(HudShow show, TimeSpan? timeout)
		{
			lock (this)
			{
				_timeout?.Dispose();
				Current = show;
				Shown.Enqueue(show);
				_timeout = timeout == null ? null : new Timer(_ => { lock (this) if (Current == show) Current = null; }, null, timeout.Value, Timeout.InfiniteTimeSpan);
			}
			Console.WriteLine((show.IsToast ? "[Toast] " : "[HUD] ") + show.Status + (show.Progress >= 0 ? $" {show.Progress}%" : ""));
		}
	}
}

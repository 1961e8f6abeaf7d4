// Stands in for Android.App (activities, the application process, dialogs, notifications, services).
//
// Host view (tests and examples/Launch), all safe from any thread:
//   Application.Launch(assembly)          starts the assembly's [Activity(MainLauncher = true)] activity, as tapping the icon does
//   new Application().StartActivity(intent)  starts any activity (intents naming no activity class are recorded only)
//   Application.CurrentActivity, .Activities  the started, unfinished activities (last = on top)
//   Application.PauseCurrent() / ResumeCurrent()  sends the top activity to the background / brings it back
//   Application.StartedIntents            every intent given to StartActivity (ACTION_VIEW: the viewer the app asked for)
//   Application.Crashes                   exceptions that reached the main thread (printed as FATAL EXCEPTION)
//   AlertDialog.Shown                     native alerts shown; Notification/Toast/HUD records live beside their types
// UI work runs on one "main" thread (Looper); Device.InvokeOnMainThreadAsync reaches it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public string Theme { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
		public string[] Categories { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
	}

	public class Application : Context
	{
		static readonly List<Activity> _activities = new List<Activity>();
		internal static readonly Application Instance = new Application();

		public static ConcurrentQueue<Intent> StartedIntents { get; } = new ConcurrentQueue<Intent>();
		public static ConcurrentQueue<Exception> Crashes { get; } = new ConcurrentQueue<Exception>();

		public static IReadOnlyList<Activity> Activities
		{
			get { lock (_activities) return _activities.ToList(); }
		}

		public static Activity CurrentActivity => Activities.LastOrDefault();

		public override Context ApplicationContext => Instance;

		// Also makes the app's folders (.NET on Linux reports a missing Personal or MyPictures folder as "").
		public static Application Launch(Assembly app)
		{
			foreach (var folder in new[] { System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolder.MyPictures })
				System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(folder, System.Environment.SpecialFolderOption.DoNotVerify));
			var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Instance.StartActivity(new Intent(Instance, launcher));
			return Instance;
		}

		public static void PauseCurrent() => Looper.Invoke(() => CurrentActivity?.Pause());

		public static void ResumeCurrent() => Looper.Invoke(() => CurrentActivity?.Resume());

		internal static void Start(Intent intent)
		{
			StartedIntents.Enqueue(intent);
			if (intent.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
			{
				Console.WriteLine($"[Intent] {intent.Action} {intent.Data} {intent.Type}");
				return;
			}
			Looper.Invoke(() =>
			{
				var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
				activity.Intent = intent;
				lock (_activities) _activities.Add(activity);
				activity.Create();
				if (!activity.IsFinishing)
					activity.Resume();
			});
		}

		internal static void Finished(Activity activity)
		{
			lock (_activities) _activities.Remove(activity);
		}

		internal static void Crash(Exception ex)
		{
			Crashes.Enqueue(ex);
			Console.Error.WriteLine("FATAL EXCEPTION: main\n" + ex);
		}
	}

	public class Activity : Context
	{
		bool _resumed;

		public Intent Intent { get; internal set; }
		public bool IsFinishing { get; private set; }
		public Android.Views.Window Window { get; } = new Android.Views.Window();

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}

		public void Finish()
		{
			IsFinishing = true;
			Pause();
			Application.Finished(this);
		}

		internal void Create() => OnCreate(null);

		internal void Resume()
		{
			if (_resumed)
				return;
			_resumed = true;
			OnResume();
		}

		internal void Pause()
		{
			if (!_resumed)
				return;
			_resumed = false;
			OnPause();
		}
	}

	public class Service : Context
	{
	}

	// Handles each intent it is started with on a worker thread.
	public abstract class IntentService : Service
	{
		protected abstract void OnHandleIntent(Intent intent);

		internal void HandleIntent(Intent intent) => OnHandleIntent(intent);
	}

	public class AlertDialog : Java.Lang.Object
	{
		public static ConcurrentQueue<AlertDialog> Shown { get; } = new ConcurrentQueue<AlertDialog>();

		public string Title { get; private set; }
		public string Message { get; private set; }
		public string PositiveButton { get; private set; }

		public void Show()
		{
			Shown.Enqueue(this);
			Console.WriteLine($"[AlertDialog] {Title}: {Message} [{PositiveButton}]");
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _dialog = new AlertDialog();

			public Builder(Context context)
			{
			}

			public Builder SetTitle(string title)
			{
				_dialog.Title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				_dialog.Message = message;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				_dialog.PositiveButton = text;
				return this;
			}

			public AlertDialog Create() => _dialog;
		}
	}

	[Flags]
	public enum NotificationDefaults
	{
		Sound = 1,
		Vibrate = 2,
		Lights = 4,
		All = -1
	}

	public class Notification : Java.Lang.Object
	{
		public string ContentTitle { get; internal set; }
		public string ContentText { get; internal set; }
		public string BigText { get; internal set; }
		public int SmallIcon { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
		public NotificationDefaults Defaults { get; set; }
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 134217728
	}

	public class PendingIntent : Java.Lang.Object
	{
		public Intent Intent { get; private set; }

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
			=> new PendingIntent { Intent = intent };
	}
}

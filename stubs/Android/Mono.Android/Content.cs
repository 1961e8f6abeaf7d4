// Stands in for Android.Content (contexts, intents, broadcasts), Android.Content.PM/Res, Android.OS, Android.Util and Android.Net.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public virtual Context ApplicationContext => Android.App.Application.Instance;
		public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
		public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

		public virtual void StartActivity(Intent intent) => Android.App.Application.Start(intent);

		// Creates the service; an IntentService handles the intent on a worker thread.
		public void StartService(Intent intent)
		{
			var service = (Android.App.Service)Activator.CreateInstance(intent.ComponentType);
			if (service is Android.App.IntentService worker)
				Task.Run(() =>
				{
					try { worker.HandleIntent(intent); }
					catch (Exception ex) { Android.App.Application.Crash(ex); }
				});
		}

		// Delivers the intent, on the main thread, to each receiver of the loaded apps whose [IntentFilter] names its action.
		public void SendBroadcast(Intent intent)
		{
			// Receivers are found by reflection over the loaded assemblies that reference
			// Mono.Android, not from a manifest, and a new receiver is made for each delivery. The
			// Permission in [BroadcastReceiver] is not checked here, whereas Android delivers only
			// to receivers whose permission the sender holds.
			var receivers = AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "Mono.Android"))
				.SelectMany(a => a.GetTypes())
				.Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
					&& t.GetCustomAttributes<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
			foreach (var type in receivers)
				Android.OS.Looper.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(this, intent));
		}
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public string Permission { get; set; }
	}

	public class DialogClickEventArgs : EventArgs
	{
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearWhenTaskReset = 524288,
		NewTask = 268435456,
		ClearTop = 67108864,
		SingleTop = 536870912
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";

		/// <summary>
		/// The context is ignored in this stub; on Android it supplies the package that, together
		/// with the class, names the component.
		/// </summary>
		public Intent(Context context, Type type)
		{
			ComponentType = type;
		}

		public Intent(string action, Android.Net.Uri uri = null)
		{
			Action = action;
			Data = uri;
		}

		public string Action { get; set; }
		public Type ComponentType { get; private set; }
		public Android.Net.Uri Data { get; private set; }
		public string Type { get; private set; }
		public ActivityFlags Flags { get; private set; }
		public Android.OS.Bundle Extras { get; private set; }

		public Intent PutExtra(string name, string value)
		{
			(Extras ??= new Android.OS.Bundle()).PutString(name, value);
			return this;
		}

		public Intent SetClass(Context context, Type type)
		{
			ComponentType = type;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent SetDataAndType(Android.Net.Uri data, string type)
		{
			Data = data;
			Type = type;
			return this;
		}
	}
}

namespace Android.Content.PM
{
	public enum Permission
	{
		Denied = -1,
		Granted = 0
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128,
		ScreenSize = 1024
	}

	public enum ScreenOrientation
	{
		Portrait = 1
	}
}

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
	}

	public class ColorStateList : Java.Lang.Object
	{
		public int DefaultColor { get; private set; }

		public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList { DefaultColor = color };
	}

	// The app's assets: its Assets folder, copied beside the program.
	public class AssetManager : Java.Lang.Object
	{
		public System.IO.Stream Open(string fileName)
			=> System.IO.File.OpenRead(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, string> _values = new Dictionary<string, string>();

		public ICollection<string> KeySet() => _values.Keys;

		public bool ContainsKey(string key) => _values.ContainsKey(key);

		public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var value) ? new Java.Lang.String(value) : null;

		public string GetString(string key) => _values.TryGetValue(key, out var value) ? value : null;

		public void PutString(string key, string value) => _values[key] = value;
	}

	public enum BuildVersionCodes
	{
		JellyBeanMr2 = 18,
		Lollipop = 21,
		P = 28
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Always P (28) in this stub, whereas Android reports the API level of the device it
			/// runs on.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
		}
	}

	public static class Environment
	{
		// The shared storage of the stand-in device: a folder in the app's personal folder.
		public static Java.IO.File ExternalStorageDirectory
		{
			get
			{
				var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sdcard");
				System.IO.Directory.CreateDirectory(path);
				return new Java.IO.File(path);
			}
		}
	}

	// The main thread's message loop: one dedicated thread runs every posted action in order.
	internal static class Looper
	{
		static readonly System.Collections.Concurrent.BlockingCollection<Action> _queue = new System.Collections.Concurrent.BlockingCollection<Action>();
		static readonly Thread _thread;

		static Looper()
		{
			_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			_thread.Start();
		}

		public static bool IsMainThread => Thread.CurrentThread == _thread;

		public static void Post(Action action) => _queue.Add(action);

		// Runs the action on the main thread and waits for it; its exception is a crash and is rethrown.
		public static void Invoke(Action action)
		{
			if (IsMainThread)
			{
				action();
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try { action(); }
					catch (Exception ex) { error = ex; }
					finally { done.Set(); }
				});
				done.Wait();
			}
			if (error != null)
			{
				Android.App.Application.Crash(error);
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		static void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new MainContext());
			foreach (var action in _queue.GetConsumingEnumerable())
			{
				try { action(); }
				catch (Exception ex) { Android.App.Application.Crash(ex); }
			}
		}

		sealed class MainContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => Looper.Post(() => d(state));

			public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

			public override SynchronizationContext CreateCopy() => this;
		}
	}
}

namespace Android.Util
{
	// Logcat: written to the trace listeners.
	public static class Log
	{
		public static int Info(string tag, string msg) => Write("I", tag, msg);
		public static int Verbose(string tag, string msg) => Write("V", tag, msg);
		public static int Warn(string tag, string msg) => Write("W", tag, msg);
		public static int Error(string tag, string msg) => Write("E", tag, msg);

		static int Write(string level, string tag, string msg)
		{
			System.Diagnostics.Trace.WriteLine($"{level}/{tag}: {msg}");
			// Always 0 here, whereas Android's Log methods return the number of bytes written.
			return 0;
		}
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// A fixed 2 in this stub; on Android the density comes from the device's screen.
		/// </summary>
		public float Density => 2f;
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string _uri;

		Uri(string uri)
		{
			_uri = uri;
		}

		public static Uri Parse(string uriString) => new Uri(uriString);

		public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(System.IO.Path.GetFullPath(file.Path)).AbsoluteUri);

		public override string ToString() => _uri;
	}
}

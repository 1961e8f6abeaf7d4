// Stands in for the Xamarin.Forms Android platform's start-up: Forms.Init, ExportRenderer and the platform services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}

	public static class Forms
	{
		public static global::Android.Content.Context Context { get; private set; }
		public static bool IsInitialized { get; private set; }

		public static void Init(global::Android.Content.Context activity, Bundle bundle)
		{
			Context = activity;
			if (IsInitialized)
				return;
			Device.PlatformServices = new AndroidPlatformServices();
			Device.Info = new AndroidDeviceInfo();
			// Always Phone in this stub; Xamarin.Forms on Android picks Phone or Tablet from the
			// screen's smallest width.
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, AndroidSystemResources>();
			DependencyService.Register<IDeserializer, AndroidDeserializer>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
			IsInitialized = true;
		}
	}

	class AndroidPlatformServices : IPlatformServices
	{
		static readonly HttpClient _http = new HttpClient();

		public bool IsInvokeRequired => !Looper.IsMainThread;
		public string RuntimePlatform => Device.Android;
		/// <summary>
		/// Always Light here, whereas Xamarin.Forms on Android reads the theme from the device's
		/// night mode.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action) => Looper.Post(action);

		public Ticker CreateTicker() => new AndroidTicker();

		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public string GetHash(string input) => GetMD5Hash(input);

		public string GetMD5Hash(string input)
			=> string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

		// Android's text sizes in sp.
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				case NamedSize.Header: return 96;
				case NamedSize.Title: return 24;
				case NamedSize.Subtitle: return 16;
				case NamedSize.Caption: return 12;
				default: return 14;
			}
		}

		/// <summary>
		/// Every name gives Color.Default in this stub; on Android, Xamarin.Forms looks the name up
		/// among the system colors.
		/// </summary>
		public Color GetNamedColor(string name) => Color.Default;

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			var response = await _http.GetAsync(uri, cancellationToken);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsStreamAsync(cancellationToken);
		}

		public IIsolatedStorageFile GetUserStoreForApplication() => new AndroidStorage();

		// As on Android: a view intent for the uri.
		public void OpenUriAction(Uri uri)
			=> Forms.Context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

		// Runs the callback on the main thread after each interval until it returns false.
		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => Looper.Post(() =>
			{
				if (callback())
					timer.Change(interval, Timeout.InfiniteTimeSpan);
				else
					timer.Dispose();
			}));
			timer.Change(interval, Timeout.InfiniteTimeSpan);
		}

		public void QuitApplication() => global::Android.App.Application.CurrentActivity?.Finish();

		// Nothing is laid out on the stand-in's screen, so native views take no room.
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
	}

	// The animation clock: signals the animations on the main thread about 60 times a second.
	class AndroidTicker : Ticker
	{
		Timer _timer;

		protected override void EnableTimer()
			=> _timer = new Timer(_ => Looper.Post(() => SendSignals()), null, 16, 16);

		protected override void DisableTimer()
		{
			_timer?.Dispose();
			_timer = null;
		}
	}

	// A 1080 x 1920 phone at density 3.
	class AndroidDeviceInfo : DeviceInfo
	{
		public override Size PixelScreenSize => new Size(1080, 1920);
		public override Size ScaledScreenSize => new Size(360, 640);
		public override double ScalingFactor => 3;
	}

	class AndroidSystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			var resources = new ResourceDictionary();
			resources[Device.Styles.TitleStyleKey] = TextStyle(NamedSize.Large);
			resources[Device.Styles.SubtitleStyleKey] = TextStyle(NamedSize.Medium);
			resources[Device.Styles.BodyStyleKey] = TextStyle(NamedSize.Default);
			resources[Device.Styles.CaptionStyleKey] = TextStyle(NamedSize.Small);
			resources[Device.Styles.ListItemTextStyleKey] = TextStyle(NamedSize.Medium);
			resources[Device.Styles.ListItemDetailTextStyleKey] = TextStyle(NamedSize.Small);
			return resources;
		}

		static Style TextStyle(NamedSize size)
			=> new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) } } };
	}

	// Application.Properties, kept in the app's files folder between runs.
	class AndroidDeserializer : IDeserializer
	{
		static string StoreFile => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "PropertyStore.forms");
		static readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

		public Task<IDictionary<string, object>> DeserializePropertiesAsync()
		{
			if (!File.Exists(StoreFile))
				return Task.FromResult<IDictionary<string, object>>(null);
			using (var stream = File.OpenRead(StoreFile))
				return Task.FromResult((IDictionary<string, object>)_serializer.ReadObject(stream));
		}

		public Task SerializePropertiesAsync(IDictionary<string, object> properties)
		{
			using (var stream = File.Create(StoreFile))
				_serializer.WriteObject(stream, new Dictionary<string, object>(properties));
			return Task.CompletedTask;
		}
	}

	// Files of the app's cache, for downloaded images.
	class AndroidStorage : IIsolatedStorageFile
	{
		static string Full(string path) => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), ".cache", path);

		public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
		public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
		public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
			=> Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
	}
}

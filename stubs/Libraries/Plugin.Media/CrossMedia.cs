// Stand-in for Xam.Plugin.Media's CrossMedia: the camera and gallery "return" the image file named by CYTAZO_PHOTO_FILE (unset or missing = the user cancelled).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
	public static class CrossMedia
	{
		public static IMedia Current { get; } = new MediaImplementation();
	}

	public class MediaImplementation : IMedia
	{
		public bool IsCameraAvailable => true;
		public bool IsTakePhotoSupported => true;
		public bool IsPickPhotoSupported => true;

		static string PhotoFile()
		{
			var file = Environment.GetEnvironmentVariable("CYTAZO_PHOTO_FILE");
			return string.IsNullOrEmpty(file) || !File.Exists(file) ? null : file;
		}

		// The camera stores the shot as options.Directory/options.Name under a new folder.
		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
		{
			var source = PhotoFile();
			if (source == null)
				return Task.FromResult<MediaFile>(null);

			var folder = Path.Combine(Path.GetTempPath(), "CytazoCamera", Guid.NewGuid().ToString("N"), options.Directory ?? "");
			Directory.CreateDirectory(folder);
			var path = Path.Combine(folder, options.Name ?? Path.GetFileName(source));
			File.Copy(source, path);
			return Task.FromResult(new MediaFile(path));
		}

		public Task<MediaFile> PickPhotoAsync()
		{
			var source = PhotoFile();
			return Task.FromResult(source == null ? null : new MediaFile(source));
		}
	}
}

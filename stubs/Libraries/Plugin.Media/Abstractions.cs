// Stand-in for Xam.Plugin.Media's Plugin.Media.Abstractions (IMedia, StoreCameraMediaOptions, MediaFile).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
	public interface IMedia
	{
		bool IsCameraAvailable { get; }
		bool IsTakePhotoSupported { get; }
		bool IsPickPhotoSupported { get; }
		Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
		Task<MediaFile> PickPhotoAsync();
	}

	public class StoreCameraMediaOptions
	{
		public string Directory { get; set; }
		public string Name { get; set; }
	}

	public class MediaFile : IDisposable
	{
		readonly List<Stream> _streams = new List<Stream>();

		public MediaFile(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public Stream GetStream()
		{
			// Each call opens the file at Path anew and throws if it is gone; the plugin's
			// MediaFile gets its stream from a getter passed to its constructor.
			var stream = File.OpenRead(Path);
			_streams.Add(stream);
			return stream;
		}

		// Closes the streams handed out by GetStream.
		public void Dispose()
		{
			foreach (var stream in _streams)
				stream.Dispose();
			_streams.Clear();
		}
	}
}

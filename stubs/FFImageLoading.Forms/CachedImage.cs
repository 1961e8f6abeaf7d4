// Stand-in for FFImageLoading.Forms.CachedImage (Xamarin.FFImageLoading.Forms): an Image with the properties the app sets.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
	public class CachedImage : Image
	{
		public bool DownsampleToViewSize { get; set; }

		public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();
	}
}

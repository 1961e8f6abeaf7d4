// Stand-in for FFImageLoading.Transformations.CircleTransformation (Xamarin.FFImageLoading.Transformations): crops the image to a circle.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
	public class CircleTransformation : ITransformation
	{
	}
}

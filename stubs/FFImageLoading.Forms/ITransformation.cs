// Stand-in for FFImageLoading.Work.ITransformation (Xamarin.FFImageLoading): what CachedImage.Transformations holds.
namespace FFImageLoading.Work
{
	public interface ITransformation
	{
	}
}

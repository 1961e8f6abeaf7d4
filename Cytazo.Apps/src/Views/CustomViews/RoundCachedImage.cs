using FFImageLoading.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A cached image the platform renderer clips to a circle.
    /// </summary>
    public class RoundCachedImage : CachedImage
    {
    }
}

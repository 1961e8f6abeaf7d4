using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A borderless editor. Its hint is the Placeholder every Editor has; the renderer shows it in
    /// grey.
    /// </summary>
    public class CustomEditor : Editor
    {
    }
}

/*
 * Colours the tab bar of a ColoredTabbedPage from the current conference style. OnElementChanged
 * finds the TabLayout child. The first window visibility change then sets the bar background to
 * NavBarColor and the indicator to DrawerBackgroundColor, a single time. Dispose clears the stored
 * references.
 */
using Android.Support.Design.Widget;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Cytazo.Apps.Views.CustomViews.ColoredTabbedPage), typeof(Cytazo.Apps.Droid.Renderers.TabRenderer))]
namespace Cytazo.Apps.Droid.Renderers
{
	using Android.App;
	using Xamarin.Forms.Platform.Android.AppCompat;

	public class TabRenderer : TabbedPageRenderer
	{
		Activity activity;
		const string COLOR = "#f7f8f8";
		TabLayout tab;
		bool isFirstDesign = true;
		protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
		{
			base.OnElementChanged(e);
			activity = Context as Activity;
			for (var i = 0; i < ChildCount; i++)
			{
				// The child is matched by its type name, and the last match wins.
				if (GetChildAt(i).GetType().Name == "TabLayout")
				{
					tab = (TabLayout)GetChildAt(i);
				}
			}
               
		}
        
		protected override void OnWindowVisibilityChanged(ViewStates visibility)
		{
			base.OnWindowVisibilityChanged(visibility);
			// The flag limits colouring to the first visibility change, so later changes to the
			// style are not applied.
			if (isFirstDesign)
			{
				tab.SetBackgroundColor(Color.FromHex(App.Context.CurrentConference.Style.NavBarColor).ToAndroid());
				tab.SetSelectedTabIndicatorColor(
						Color.FromHex(App.Context.CurrentConference.Style.DrawerBackgroundColor)
								.ToAndroid());
				isFirstDesign = false;
			}

		}
        
		protected override void Dispose(bool disposing)
		{
			//work around from https://bugzilla.xamarin.com/show_bug.cgi?id=60911
			activity = null;
			// Cleared before base disposal so the renderer no longer holds the tab view.
			tab = null;
			base.Dispose(disposing);
		}
	}
}

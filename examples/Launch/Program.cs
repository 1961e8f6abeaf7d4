// The start: launches the app as Android does (its MainLauncher activity, SplashActivity) and prints the page it shows.
using System;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

Android.App.Application.Launch(typeof(Cytazo.Apps.Droid.SplashActivity).Assembly);
// Let the start-up work posted to the main thread settle.
Thread.Sleep(1000);
Device.InvokeOnMainThreadAsync(() =>
{
	var page = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
	while (page is IPageContainer<Page> || page is FlyoutPage)
		page = page is FlyoutPage flyout ? flyout.Detail : ((IPageContainer<Page>)page).CurrentPage;
	Console.WriteLine($"Page: {page.GetType().Name} \"{page.Title}\"");
	foreach (var element in page.Descendants().Where(e => Shown(e, page)))
	{
		var text = element is Label label ? label.Text : element is Entry entry ? entry.Placeholder : (element as Button)?.Text;
		if (!string.IsNullOrEmpty(text))
			Console.WriteLine($"  {element.GetType().Name}: {text}");
	}
}).Wait();

// An element shows when it and every element above it, up to the page, are visible.
static bool Shown(Element element, Page page)
	=> element == page || (!(element is VisualElement visual) || visual.IsVisible) && Shown(element.Parent, page);

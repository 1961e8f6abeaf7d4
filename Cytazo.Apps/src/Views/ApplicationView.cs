/*
 * A navigation page that, on Android only, lets any ViewModelBase sender toggle its bindable
 * ShowShadow flag by sending a bool with the "SetNavShadow" message. Whenever a page is popped, it
 * calls that page's IPopper.Popped.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Helpers;

namespace Cytazo.Apps.Views
{
	public class ApplicationView : NavigationPage
	{
		public ApplicationView (Page root) : base(root)
		{
			if (Device.OS == TargetPlatform.Android) {
				MessagingCenter
					.Subscribe<ViewModelBase,bool> (this, "SetNavShadow", (ss,show) => ShowShadow = show);
			}
			var cachedImage = new CachedImage();
			Popped += ApplicationView_Popped;
		}

		void ApplicationView_Popped (object sender, NavigationEventArgs e)
		{

			// Popped pages that don't implement IPopper make the cast throw, and the exception is
			// ignored so navigation carries on.
			try{
				((IPopper)e.Page).Popped();
			}catch(Exception ex){}
		}

	
		public static readonly BindableProperty ShowShadowProperty =
			BindableProperty.Create<ApplicationView,bool>(view => view.ShowShadow, false, BindingMode.TwoWay, propertyChanged:(bindable,oldV,newV)=>{});
		public bool ShowShadow{
			get { return (bool)GetValue(ShowShadowProperty); }
			set {SetValue(ShowShadowProperty,value);}
		}
	}
}

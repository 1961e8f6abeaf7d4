/*
 * Question page whose AskQuestionViewModel is set before InitializeComponent, so the XAML bindings
 * resolve against it; on iOS it adds a Cancel toolbar item that pops the modal stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;

namespace Cytazo.Apps.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AskQuestionView : ContentPage
	{
		public AskQuestionView ()
		{
			BindingContext =new AskQuestionViewModel();
			InitializeComponent ();
			if (Device.OS == TargetPlatform.iOS) {
				ToolbarItems.Add (new ToolbarItem ("Cancel","",async()=> await Navigation.PopModalAsync()));
			}
		}
	}
}

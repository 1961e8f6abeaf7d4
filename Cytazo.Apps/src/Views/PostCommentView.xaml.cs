/*
 * Modal page for writing a comment on an activity: a view model built from the activity id and
 * title backs it, iOS gets a Cancel button that pops the modal, and the editor gets focus after
 * the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Cytazo.Apps.ViewModels;

using System;
using System.Threading.Tasks;


namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostCommentView : ContentPage
    {
        public PostCommentView(int activityId, string title)
        {
            // Set before InitializeComponent so the XAML bindings find the view model as they are
            // created.
            BindingContext = new PostCommentViewModel(activityId,title);

            InitializeComponent();
            if(Device.OS == TargetPlatform.iOS)
            this.ToolbarItems.Add(new ToolbarItem("Cancel", "", async () => await Navigation.PopModalAsync()));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await System.Threading.Tasks.Task.Delay(400); //wait 400 ms for opening animation of modal view when opening modal page
            Device.BeginInvokeOnMainThread(() => edit.Focus());
        }
    }
}

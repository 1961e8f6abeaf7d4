using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;

namespace Cytazo.Apps.Views
{
    /// <summary>
    /// Lists a session's files; a tap downloads the file (once) and opens it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilesView : ContentPage
    {
        public FilesView(List<ActivityFile> files)
        {
            InitializeComponent();
            FileList.ItemsSource = files;
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var file = (ActivityFile)e.Item;
            DependencyService.Get<IFileManager>().DownloadFileAndOpenFile(file.Url, file.Name);
            FileList.SelectedItem = null;
        }
    }
}

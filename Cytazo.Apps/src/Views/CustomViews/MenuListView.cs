using System.Windows.Input;
using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// The side menu's list: a tapped row runs ItemClickedCommand with the row's item.
    /// </summary>
    public class MenuListView : ListView
    {
        public static readonly BindableProperty ItemClickedCommandProperty =
            BindableProperty.Create(nameof(ItemClickedCommand), typeof(ICommand), typeof(MenuListView));

        public ICommand ItemClickedCommand
        {
            get { return (ICommand)GetValue(ItemClickedCommandProperty); }
            set { SetValue(ItemClickedCommandProperty, value); }
        }

        public MenuListView()
        {
            ItemTapped += OnItemTapped;
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null || ItemClickedCommand == null || !ItemClickedCommand.CanExecute(e.Item))
                return;

            ItemClickedCommand.Execute(e.Item);
            // The tapped entry is shown as selected by its colour, not by the row highlight.
            SelectedItem = null;
        }
    }
}

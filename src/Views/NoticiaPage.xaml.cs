/*
 * Code-behind for a news list page that hides the navigation bar, applies safe-area insets each
 * time the page appears, hands a tapped item's Id to the view model's Detalhar, and loads more
 * items when the last one scrolls into view.
 */
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticiaPage : ContentPage
    {
        public NoticiaPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                var id = (e.Item as Noticia).Id;

                (BindingContext as NoticiaViewModel).Detalhar(id);

                (sender as ListView).SelectedItem = null;
            }            
        }

        private async void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var vm = BindingContext as NoticiaViewModel;

            // Once the view model reports EndRecords, scrolling no longer triggers loading.
            if (vm.EndRecords)
            {
                return;
            }

            var source = (sender as ListView).ItemsSource as System.Collections.ObjectModel.ObservableCollection<Noticia>;

            if (IsBusy || (source.Count == 0))
            {
                return;
            }

            // Only the last item in the collection triggers paging; Page is advanced before
            // DataBind(false) runs, with the list's refresh indicator shown meanwhile.
            if (e.Item == source[source.Count - 1])
            {
                lstNoticias.IsRefreshing = true;

                vm.Page++;

                await vm.DataBind(false);

                lstNoticias.IsRefreshing = false;
            }
        }
    }
}

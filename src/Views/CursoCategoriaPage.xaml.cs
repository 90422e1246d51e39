/*
 * Course category list without a navigation bar that calls SafeAreaHelper on each appearance and
 * hands a tapped category's Id to Detalhar.
 */
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ViewModels;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class CursoCategoriaPage : ContentPage
    {
        public CursoCategoriaPage()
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
            // The null check skips events that carry no item. Clearing SelectedItem after the tap
            // lets the same row be tapped again.
            if (e.Item != null)
            {
                (BindingContext as CursoCategoriaViewModel).Detalhar((e.Item as CursoCategoria).Id);
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}

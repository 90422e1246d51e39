/*
 * Shows a page with no navigation bar that reapplies safe-area handling on each appearance and,
 * when a list row is tapped, passes that row's UrlCurso to the bound view model's Detalhar.
 */
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ViewModels;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class CursoPage : ContentPage
    {
        public CursoPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SafeAreaHelper.SetSafeArea(this);
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The casts assume the BindingContext is a CursoViewModel and each item is a Curso.
            // Clearing SelectedItem afterwards removes the row's selected state.
            if (e.Item != null)
            {
                ((CursoViewModel)base.BindingContext).Detalhar(((Curso)e.Item).UrlCurso);

                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}

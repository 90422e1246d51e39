/*
 * Hides the navigation bar, applies safe-area insets each time the page appears, and hands tapped
 * list items to the bound DeliberacaoViewModel.
 */
using Prism.Navigation;
using BelriTia.CustomControls;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ViewModels;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class DeliberacaoPage : ContentPage
    {
        public DeliberacaoViewModel Context => BindingContext as DeliberacaoViewModel;

        public DeliberacaoPage()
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
            // Null items are ignored. After forwarding, the selection is cleared so the row does
            // not stay highlighted and the same row can be tapped again.
            if (e.Item != null)
            {
                (this.BindingContext as DeliberacaoViewModel).VisualizarDocumentoExecute(e.Item);
                ((ListView)sender).SelectedItem = null;
            }

        }
    }
}

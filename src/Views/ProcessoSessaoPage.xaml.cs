/*
 * Hides the navigation bar, applies the safe-area adjustment each time the page appears, and hands
 * tapped list items to the ProcessoSessaoViewModel binding context.
 */
using BelriTia.ViewModels;
using BelriTia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessoSessaoPage : ContentPage
    {
        public ProcessoSessaoViewModel Context => this.BindingContext as ProcessoSessaoViewModel;

        public ProcessoSessaoPage()
        {
            this.InitializeComponent();

            // Hack Prism.Plugins.Popups: Ajuste para exibir o MasterDetail acima da barra de status (sobrepondo a navegação).
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Sits in OnAppearing rather than the constructor, so the adjustment is applied again
            // whenever the page reappears.
            SafeAreaHelper.SetSafeArea(this);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps without an item are ignored; after forwarding an item, the selection is cleared
            // so the row keeps no highlight.
            if(e.Item != null)
            {
                var viewModel = this.BindingContext as ProcessoSessaoViewModel;

                viewModel.ExecuteSessao(e.Item);

                (sender as ListView).SelectedItem = null;
            }
        }
    }
}

/*
 * Hosts a Xamarin.Forms page without a navigation bar, reapplying safe-area handling on every
 * appearance and clearing list selection after taps.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComunicacaoAtoProcessualPage : ContentPage
    {
        public ComunicacaoAtoProcessualPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// The "as" cast yields null when BindingContext is unset or another type.
        /// </summary>
        public ViewModels.ComunicacaoAtoProcessualViewModel Context => BindingContext as ViewModels.ComunicacaoAtoProcessualViewModel;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Helpers.SafeAreaHelper.SetSafeArea(this);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing SelectedItem keeps the tapped row from staying selected.
            if (e.Item != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}

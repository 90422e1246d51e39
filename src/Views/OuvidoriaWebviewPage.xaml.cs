/*
 * Shows a page with no navigation bar whose safe-area adjustment is reapplied through the helper
 * each time the page appears, after the base appearance logic.
 */
using BelriTia.Helpers;
using BelriTia.ViewModels;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class OuvidoriaWebviewPage : ContentPage
    {
        public OuvidoriaWebviewPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);
        }
    }
}

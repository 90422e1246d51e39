/*
 * Builds the page from its XAML with no navigation bar, and hands it to SafeAreaHelper.SetSafeArea
 * each time it appears.
 */
using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class RecuperarSenha : ContentPage
    {
        public RecuperarSenha()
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

/*
 * Page shown without the navigation bar. It calls SafeAreaHelper.SetSafeArea each time it appears,
 * not just once at construction.
 */
using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class AutenticidadeDocumentoPage : ContentPage
    {
        public AutenticidadeDocumentoPage()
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

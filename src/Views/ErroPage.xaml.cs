/*
 * Error page without a navigation bar that calls SafeAreaHelper.SetSafeArea each time it is shown.
 */
using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class ErroPage : ContentPage
    {
        public ErroPage()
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

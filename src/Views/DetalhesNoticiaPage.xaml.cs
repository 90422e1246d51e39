/*
 * News detail page whose navigation bar is hidden from construction; SafeAreaHelper.SetSafeArea
 * runs again whenever the page appears.
 */
using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class DetalhesNoticiaPage : ContentPage
    {
        public DetalhesNoticiaPage()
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

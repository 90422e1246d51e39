/*
 * Shows a page with its navigation bar hidden and applies safe-area insets after the base
 * appearing logic runs.
 */
using BelriTia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CidadesWebviewPage : ContentPage
    {
        public CidadesWebviewPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not once in the constructor.
            SafeAreaHelper.SetSafeArea(this);
        }
    }
}

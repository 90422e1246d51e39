using BelriTia.Helpers;
using BelriTia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class NotificacaoDiarioPage : ContentPage
    {
        public NotificacaoDiarioPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);
        }

        void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Bundled local content is allowed to load inside the page.
            if (e.Url.StartsWith("file://"))
            {
                return;
            }

            // For an external link, the URL opens in the system launcher, the web view steps back
            // and the event is cancelled so the page stays where it was.
            Launcher.OpenAsync(new System.Uri(e.Url));
            (sender as WebView).GoBack();
            e.Cancel = true;
        }
    }
}

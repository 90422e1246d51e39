using BelriTia.Helpers;
using BelriTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    public partial class PdfViewerPage : ContentPage
    {
        string titulo;
        string url;
        bool externalLink;

        public PdfViewerPage(params string[] args)
        {
            InitializeComponent();
            // The XAML NavbarControl stands in for the system navigation bar.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);

            // The view model is filled only when a url is present, and DataBind runs after all
            // three values are set.
            if (!string.IsNullOrEmpty(url))
            {
                (BindingContext as PdfViewerViewModel).ShowExternalLinkButton = externalLink;
                (BindingContext as PdfViewerViewModel).Url = url;
                (BindingContext as PdfViewerViewModel).TituloNavbar = titulo;
                (BindingContext as PdfViewerViewModel).DataBind();
            }
        }

        /// <summary>
        /// IsBusy goes true when loading starts and is cleared in WebView_Navigated, so the
        /// indicator covers the whole load.
        /// </summary>
        void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            (BindingContext as PdfViewerViewModel).IsBusy = true;
        }

        void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            (BindingContext as PdfViewerViewModel).IsBusy = false;
        }
    }
}

/*
 * Passes a URL, a title and an external-link flag from constructor arguments to the page's
 * PdfViewerViewModel when the page appears. The web view's navigation events then switch the view
 * model's busy state on and off.
 */
using System;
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

        /// <summary>
        /// Arguments are positional: URL, then title, then flag. Missing trailing ones leave the
        /// fields at null or false.
        /// </summary>
        public PdfViewerPage(params string[] args)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            if (args.Length > 0)
                url = args[0];
            if (args.Length > 1)
                titulo = args[1];
            if (args.Length > 2)
                externalLink = Convert.ToBoolean(args[2]);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);

            // Without a URL the view model is left untouched. With one, it is refilled and
            // DataBind runs on every appearance.
            if (!string.IsNullOrEmpty(url))
            {
                (BindingContext as PdfViewerViewModel).ShowExternalLinkButton = externalLink;
                (BindingContext as PdfViewerViewModel).Url = url;
                (BindingContext as PdfViewerViewModel).TituloNavbar = titulo;
                (BindingContext as PdfViewerViewModel).DataBind();
            }
        }

        /// <summary>
        /// Busy stays true from navigation start until the Navigated event clears it.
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

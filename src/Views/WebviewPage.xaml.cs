/*
 * Shows a web page whose URL, title and external-link flag arrive as positional string arguments
 * and are passed to the page's WebviewViewModel before it loads.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelriTia.Helpers;
using BelriTia.ViewModels;

namespace BelriTia.Views
{
    public partial class WebviewPage : ContentPage
    {
        private string titulo;
        private string url;
        private bool externalLink;
        /// <summary>
        /// args[0] is the URL, args[1] the title and args[2] the flag; a missing argument leaves
        /// its field null or false.
        /// </summary>
        public WebviewPage(params string[] args)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            if (args.Length > 0)
            {
                url = args[0];
            }

            if(args.Length > 1)
            {
                titulo = args[1];
            }

            if(args.Length > 2)
            {
                // Convert.ToBoolean accepts "True" or "False" in any case and throws
                // FormatException for other text.
                externalLink = Convert.ToBoolean(args[2]);
            }

            // With no URL the view model is left alone; otherwise the BindingContext must already
            // be a WebviewViewModel, and DataBind runs after all three values are set.
            if (!string.IsNullOrEmpty(url))
            {
                (BindingContext as WebviewViewModel).ShowExternalLinkButton = externalLink;
                (BindingContext as WebviewViewModel).Url = url;
                (BindingContext as WebviewViewModel).TituloNavbar = titulo;
                (BindingContext as WebviewViewModel).DataBind();

            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SafeAreaHelper.SetSafeArea(this);
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            
        }
    }
}

/*
 * Shows a PDF whose address arrives through navigation, in the platform web view. OnNavigatedTo
 * reads the url, the title and the external-link flag, and then DataBind builds the web view
 * source. Without a url, the page navigates back.
 */
using Prism.Navigation;
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class PdfViewerViewModel : ViewModelBase
    {
        private WebViewSource _conteudo;

        public WebViewSource Conteudo
        {
            get { return _conteudo; }
            set
            {
                _conteudo = value;
                RaisePropertyChanged(nameof(Conteudo));
            }
        }

        public string Url { get; set; }

        public PdfViewerViewModel(INavigationService navigationService) : base(navigationService, true)
        {
            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });

            // Runs through CommandBase and can run only while IsNotBusy.
            ExternalLinkCommand = new Command(async () =>
            {
                await CommandBase(ExecuteExternalLink, ExternalLinkCommand);
            },
            () => IsNotBusy);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            parameters.TryGetValue("url", out string url);
            if (!string.IsNullOrEmpty(url))
            {
                parameters.TryGetValue("titulo", out string titulo);
                // A missing or false linkExterno hides the button that opens the document outside
                // the app.
                parameters.TryGetValue("linkExterno", out bool? linkExterno);
                ShowExternalLinkButton = (linkExterno.HasValue && linkExterno.Value);

                Url = url;
                TituloNavbar = titulo;
                DataBind();
            }
            else
            {
                // The back navigation is not awaited, so the base handler below still runs.
                NavigationService.GoBackAsync();
            }
            base.OnNavigatedTo(parameters);
        }

        public virtual async Task ExecuteExternalLink()
        {
            // Uses Url, the document's own address; only the page shows it through pdf.js.
            Device.OpenUri(new Uri(Url));
        }

        public void DataBind()
        {
            // Repeats the url check for calls made outside OnNavigatedTo.
            if (string.IsNullOrEmpty(Url))
            {
                NavigationService.GoBackAsync();
                return;
            }

            var endereco = Url;
            // Android's web view gets the bundled pdf.js viewer, with the document address
            // URL-encoded into its file query; other platforms load the address directly.
            if (Device.RuntimePlatform == Device.Android)
            {
                endereco = "file:///android_asset/pdfjs/web/viewer.html?file=" + System.Net.WebUtility.UrlEncode(Url);
            }

            // The string converts implicitly to a URL web view source.
            Conteudo = endereco;
            IsBusy = false;
        }
    }
}

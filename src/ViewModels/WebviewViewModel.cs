/*
 * Shows a URL in a web view. The navigation parameters supply the address, the navbar title and
 * whether an external-link button appears, and DataBind turns the address into the bound web
 * source. Without a URL the page navigates back instead.
 */
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class WebviewViewModel : ViewModelBase
    {
        private UrlWebViewSource _conteudo;
        public UrlWebViewSource Conteudo
        {
            get { return _conteudo; }
            // Raises the notification on every assignment, even when the same source is assigned
            // again.
            set
            {
                _conteudo = value;
                RaisePropertyChanged("Conteudo");
            }
        }

        public string Url { get; set; }

        public WebviewViewModel(INavigationService navigationService)
           : base(navigationService, showBackButton: true)
        {
            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });

            ExternalLinkCommand = new Command(async () =>
            {
                await CommandBase(async () =>
                {
                    await ExecuteExternalLink();
                }, ExternalLinkCommand);

            },
             () => { return IsNotBusy; });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing or false linkExterno hides the button, and a missing titulo leaves the
            // navbar title hidden. GoBackAsync is not awaited, so base.OnNavigatedTo runs while
            // navigation is still in progress.
            parameters.TryGetValue<string>("url", out string url);

            if (!string.IsNullOrEmpty(url))
            {
                parameters.TryGetValue<string>("titulo", out string titulo);
                parameters.TryGetValue<bool?>("linkExterno", out bool? linkExterno);

                ShowExternalLinkButton = linkExterno != null && linkExterno.Value;

                Url = url;
                TituloNavbar = titulo;


                DataBind();
            }
            else
            {
                NavigationService.GoBackAsync();
            }

            base.OnNavigatedTo(parameters);
        }

        public virtual async Task ExecuteExternalLink()
        {
            // new Uri throws on an empty or malformed Url; because this runs inside CommandBase,
            // the error shows as an alert.
            Xamarin.Forms.Device.OpenUri(new Uri(Url));
        }

        public void DataBind()
        {
            if (string.IsNullOrEmpty(Url))
            {
                NavigationService.GoBackAsync();
                return;
            }


            Conteudo = new UrlWebViewSource
            {
                Url = Url,
            };
            // Clears any busy state so the page's controls re-enable once the source is set.
            IsBusy = false;
        }
    }
}

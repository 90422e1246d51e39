/*
 * Shows a live session video by loading markup from the "IframeUrlAoVivo" parameter into a bound
 * WebViewSource; on failure it alerts the user and goes back.
 */
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class SessaoAoVivoViewModel : ViewModelBase
    {
        private WebViewSource _conteudo;
        public WebViewSource Conteudo
        {
            get
            {
                return _conteudo;
            }
            set
            {
                _conteudo = value;
                RaisePropertyChanged("Conteudo");
            }
        }
        /// <summary>
        /// Used as HTML content, not as an address: HtmlWebViewSource renders it as markup, so the
        /// view shows whatever markup the value holds.
        /// </summary>
        private string iframeUrlAoVivo;
        private IPageDialogService _dialogService;

        public SessaoAoVivoViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, true)
        {
            _dialogService = dialogService;
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            parameters.TryGetValue<string>("IframeUrlAoVivo", out iframeUrlAoVivo);

            // DataBind runs before the base handler and is not awaited; it finishes synchronously
            // unless the catch path runs.
            DataBind();

            base.OnNavigatedTo(parameters);
        }

        public async Task DataBind()
        {
            try
            {
                Conteudo = new HtmlWebViewSource
                {
                    Html = iframeUrlAoVivo
                };
            }
            catch
            {
                // The alert is awaited before going back, so the page closes only after the alert
                // is dismissed.
                await _dialogService.DisplayAlertAsync("Atenção", "Ocorreu um erro ao carregar o vídeo. Tente novamente mais tarde", "OK");
                await NavigationService.GoBackAsync();
            }
        }
    }
}

/*
 * Backs the ombudsman web page: the constructor sets the navbar title and points Conteudo at one
 * fixed address, so the bound web view has a source as soon as the view model exists.
 */
using Prism.Navigation;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class OuvidoriaWebviewViewModel : ViewModelBase
    {
        private UrlWebViewSource _conteudo;
        public UrlWebViewSource Conteudo
        {
            get
            {
                return _conteudo;
            }
            set
            {
                _conteudo = value;
                RaisePropertyChanged(nameof(Conteudo));
            }
        }

        public OuvidoriaWebviewViewModel(INavigationService navigationService) : base(navigationService, true)
        {
            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });
            TituloNavbar = "Ouvidoria - Conta pra gente";
            DataBind();
        }

        /// <summary>
        /// Builds a new URL source on each call, which raises a change notification for Conteudo.
        /// </summary>
        public void DataBind()
        {
            Conteudo = new UrlWebViewSource
            {
                Url = "https://servicos.tribunal.example/Publica/Ouvidoria?origem=webview"
            };
        }
    }
}

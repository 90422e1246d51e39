/*
 * Shows the HTML of one official-gazette notification in a web view. OnNavigatedTo takes the
 * notification id from the navigation parameters. When the id is positive, DataBind fetches the
 * content through the API and sets ConteudoHtml on the main thread.
 */
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class NotificacaoDiarioViewModel : ViewModelBase
    {
        private HtmlWebViewSource _conteudoHtml;

        public HtmlWebViewSource ConteudoHtml
        {
            get { return _conteudoHtml; }
            set
            {
                _conteudoHtml = value;
                RaisePropertyChanged(nameof(ConteudoHtml));
            }
        }

        public NotificacaoDiarioViewModel(INavigationService navigationService) : base(navigationService, true)
        {
            TituloNavbar = "Diário Oficial de Contas";
            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });
        }

        /// <summary>
        /// Stays zero until navigation supplies IdDiarioNotificacao, and a zero id means no request
        /// is made.
        /// </summary>
        private long idDiarioNotificacao;

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing key leaves the id at zero, so nothing is loaded.
            parameters.TryGetValue("IdDiarioNotificacao", out idDiarioNotificacao);
            base.OnNavigatedTo(parameters);
            // The base handler runs first; the load is then started without awaiting.
            if (idDiarioNotificacao > 0)
            {
                DataBind();
            }
        }

        public async Task DataBind()
        {
            // Set before the background work starts and cleared in the finally block below.
            IsBusy = true;

            await Task.Run(async () =>
            {

                try
                {
                    await Refit.RestService.For<INotificacao>(App.httpClient).GetDiarioNotificacao(idDiarioNotificacao).ContinueWith((r) =>
                    {
                        // Only a completed request replaces the content; a fault or cancellation
                        // leaves the web view as it was.
                        if (r.Status == TaskStatus.RanToCompletion)
                        {
                            // The HTML source is created and assigned on the main thread, because
                            // the page binds to ConteudoHtml.
                            Device.BeginInvokeOnMainThread(() => ConteudoHtml = new HtmlWebViewSource()
                            {
                                Html = r.Result.Html
                            });
                        }
                    });
                }
                catch
                {

                }
                finally
                {
                    // Queued to the main thread when the ContinueWith task ends, which is after the
                    // HTML is assigned.
                    Device.BeginInvokeOnMainThread(() => IsBusy = false);
                }
            });
        }
    }
}

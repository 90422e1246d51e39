/*
 * Shows one news item as HTML. OnNavigatedTo reads idNoticia and, when it is positive, DataBind
 * fetches the item through INoticia and wraps its Html in an HtmlWebViewSource for the bound web
 * view.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Refit;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class DetalhesNoticiaViewModel : ViewModelBase
    {
        private HtmlWebViewSource _conteudoHtml;
        public HtmlWebViewSource ConteudoHtml
        {
            get { return _conteudoHtml; }
            set
            {
                _conteudoHtml = value;
                RaisePropertyChanged("ConteudoHtml");
            }
        }

        long idNoticia;
        public DetalhesNoticiaViewModel(INavigationService navigationService)
            : base(navigationService, true)
        {
            TituloNavbar = "Notícias";
            VoltarCommand = new Command(async () => { await ExecuteVoltar(); });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            parameters.TryGetValue("idNoticia", out idNoticia);
            base.OnNavigatedTo(parameters);

            // An id of 0, which includes a missing parameter, skips the request and leaves
            // ConteudoHtml empty.
            if (idNoticia > 0)
            {
                DataBind();
            }
        }

        public async Task DataBind()
        {
            // Raised before the worker starts and cleared in the finally block below, whether or
            // not the request succeeded.
            IsBusy = true;
            await Task.Run(async () =>
            {
                try
                {
                   await RestService.For<INoticia>(App.httpClient)
                              .GetNoticia(idNoticia).ContinueWith((r) =>
                                  {
                                      // Only a completed request sets ConteudoHtml. A faulted or
                                      // canceled one leaves the content unchanged and shows no
                                      // message, and the awaited continuation itself finishes
                                      // normally in both cases.
                                      if (r.Status == TaskStatus.RanToCompletion)
                                      {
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
                    // Posted back through Device.BeginInvokeOnMainThread, like the other pages.
                    Device.BeginInvokeOnMainThread(() => IsBusy = false);
                }
            });
        }
    }
}

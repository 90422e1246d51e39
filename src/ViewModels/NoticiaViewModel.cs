/*
 * Loads news items from the API in batches of MAX_RECORDS into an observable collection and opens
 * a chosen item's details page. The constructor starts the first load, and later calls to DataBind
 * append to the same collection. Each server reply is handled in a continuation that moves to the
 * main thread before it touches the collection or the NoRecords, SemConexao and busy flags that
 * the page binds to.
 */
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading.Tasks;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class NoticiaViewModel : ViewModelBase
    {
        /// <summary>
        /// Batch size sent to the API, and also the divisor DataBind uses to tell whether the last
        /// batch came back full.
        /// </summary>
        public const int MAX_RECORDS = 20;

        public NoticiaViewModel(INavigationService navigationService) : base(navigationService, true)
        {
            TituloNavbar = "Notícias";
            Noticias = new ObservableCollection<Noticia>();
            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });
            // Started without awaiting, so construction finishes while the first batch is still
            // loading.
            DataBind(true);
        }

        private bool _semConexao;

        public bool SemConexao
        {
            get { return _semConexao; }
            set
            {
                _semConexao = value;
                RaisePropertyChanged(nameof(SemConexao));
            }
        }

        private string _msgSemConexao;

        public string MsgSemConexao
        {
            get { return _msgSemConexao; }
            set
            {
                _msgSemConexao = value;
                RaisePropertyChanged(nameof(MsgSemConexao));
            }
        }

        private ObservableCollection<Noticia> _noticias;

        public ObservableCollection<Noticia> Noticias
        {
            get { return _noticias; }
            set
            {
                _noticias = value;
                RaisePropertyChanged(nameof(Noticias));
            }
        }

        private bool _noRecords;

        public bool NoRecords
        {
            get { return _noRecords; }
            set
            {
                _noRecords = value;
                RaisePropertyChanged(nameof(NoRecords));
            }
        }

        /// <summary>
        /// Set when a short or empty batch shows there is nothing more to fetch; DataBind does not
        /// read it.
        /// </summary>
        public bool EndRecords { get; set; }

        public int Page { get; set; } = 1;

        /// <summary>
        /// Opens the details page and passes the news id under the key idNoticia.
        /// </summary>
        public async void Detalhar(long idNoticia)
        {
            NavigationParameters navigationParameters = new NavigationParameters()
            {
                { "idNoticia", idNoticia }
            };
            await NavigationService.NavigateAsync(nameof(Views.DetalhesNoticiaPage), navigationParameters);
        }

        public async Task DataBind(bool showBusy = true)
        {
            // A count that is not a multiple of MAX_RECORDS means the last batch was short, so no
            // request is made. For example, 40 items give 0 and the load goes on, while 35 give 15
            // and it stops. An empty list gives 0, so the first load goes ahead.
            if (Noticias.Count % MAX_RECORDS > 0)
            {
                EndRecords = true;
                return;
            }

            IsBusy = showBusy;

            await Task.Run(async () =>
            {
                try
                {
                    INoticia api = Refit.RestService.For<INoticia>(App.httpClient);
                    // The continuation runs for every outcome of the request, so success, fault
                    // and cancellation are told apart by r.Status below.
                    await api.GetNoticias(Page, MAX_RECORDS).ContinueWith((r) =>
                     {
                         Device.BeginInvokeOnMainThread(() =>
                         {
                             if (r.Status == TaskStatus.RanToCompletion)
                             {
                                 foreach (Noticia noticia in r.Result)
                                 {
                                     Noticias.Add(noticia);
                                 }
                                 // An empty batch also ends paging, which covers a total that is
                                 // an exact multiple of MAX_RECORDS.
                                 if (r.Result.Count == 0)
                                 {
                                     EndRecords = true;
                                 }
                                 if (Noticias.Count == 0)
                                 {
                                     NoRecords = true;
                                 }
                             }
                             else if (r.Status == TaskStatus.Faulted)
                             {
                                 if (Noticias.Count == 0)
                                 {
                                     // Errors change the view only while nothing has been shown
                                     // yet; a failed later batch leaves the list as it is.
                                     string mensagem = ApiExceptionHelper.GetException(r.Exception, out HttpStatusCode statusRetorno, out _, out _);
                                     // A gateway timeout or forbidden status is shown as a missing
                                     // connection, with the helper's message; any other status is
                                     // shown as an empty list.
                                     if (statusRetorno == HttpStatusCode.GatewayTimeout || statusRetorno == HttpStatusCode.Forbidden)
                                     {
                                         SemConexao = true;
                                         MsgSemConexao = mensagem;
                                     }
                                     else
                                     {
                                         NoRecords = true;
                                     }
                                 }
                             }
                             else
                             {
                                 // A cancelled request is treated like an empty reply when the
                                 // list is still empty.
                                 if (Noticias.Count == 0)
                                 {
                                     NoRecords = true;
                                 }
                             }
                             // Cleared for every status once the continuation reaches the main
                             // thread.
                             IsBusy = false;
                         });
                     });
                }
                catch (Exception e)
                {
                    // Reached when something throws outside the continuation, for example while
                    // the Refit client is being built; the page then shows the empty state.
                    NoRecords = true;
                    IsBusy = false;
                }
            });
        }

    }
}

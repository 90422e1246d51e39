/*
 * Loads the list of course categories from the API when the view model is created. It exposes
 * flags that tell the page which state to show: data, no connection, or no records. The
 * constructor starts DataBind without awaiting it, so the page appears while IsBusy is true and
 * the result arrives later on the main thread. Detalhar opens the course page for a chosen
 * category id.
 */
using Prism.Navigation;
using Refit;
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
    public class CursoCategoriaViewModel : ViewModelBase
    {
        #region Construtor
        public CursoCategoriaViewModel(INavigationService navigationService) : base(navigationService, true)
        {
            TituloNavbar = "Escola de Contas";
            VoltarCommand = new Command(async () => await ExecuteVoltar());

            // This call is not awaited. DataBind sets IsBusy before its first await and then
            // carries on in the background.
            DataBind();
        }
        #endregion

        #region Propriedades

        private bool _semConexao;
        public bool SemConexao
        {
            get { return _semConexao; }
            set
            {
                _semConexao = value;
                RaisePropertyChanged("SemConexao");
            }
        }

        private string _msgSemConexao;
        public string MsgSemConexao
        {
            get { return _msgSemConexao; }
            set
            {
                _msgSemConexao = value;
                RaisePropertyChanged("MsgSemConexao");
            }
        }

        public const int MAX_RECORDS = 20;

        private ObservableCollection<CursoCategoria> _categorias;
        public ObservableCollection<CursoCategoria> Categorias
        {
            get { return _categorias; }
            set
            {
                _categorias = value;
                RaisePropertyChanged("Categorias");
            }
        }

        private bool _noRecords;
        public bool NoRecords
        {
            get { return _noRecords; }
            set
            {
                _noRecords = value;
                RaisePropertyChanged("NoRecords");
            }
        }

        private bool _exibeFigura;
        public bool ExibeFigura
        {
            get { return _exibeFigura; }
            set
            {
                _exibeFigura = value;
                RaisePropertyChanged("ExibeFigura");
            }
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Passes the category id to CursoPage under the key idCategoria. Nothing checks that the
        /// id is present in Categorias.
        /// </summary>
        public async Task Detalhar(long idCategoria)
        {
            var parametros = new NavigationParameters();
            parametros.Add("idCategoria", idCategoria);

            await NavigationService.NavigateAsync("CursoPage", parametros);
        }

        public async Task DataBind()
        {
            IsBusy = true;

            // The API call starts inside Task.Run, but its continuation is not awaited. The task
            // returned by DataBind therefore completes before the categories arrive.
            await Task.Run(() =>
            {
                try
                {
                    // Builds a new Refit client over the shared App.httpClient each time DataBind
                    // runs.
                    var cursoApi = RestService.For<ICurso>(App.httpClient);

                    cursoApi.RecuperarCategorias().ContinueWith(r =>
                    {
                        // Results are applied through BeginInvokeOnMainThread so the bound
                        // properties change on the UI thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // There are three outcomes. A non-empty list fills Categorias and sets
                            // ExibeFigura. A fault with GatewayTimeout or Forbidden shows the
                            // no-connection message. Any other fault, an empty list or a cancelled
                            // task sets NoRecords. IsBusy is cleared in every case.
                            if (r.Status == TaskStatus.RanToCompletion && r.Result.Count > 0)
                            {
                                Categorias = new ObservableCollection<CursoCategoria>(r.Result);
                                ExibeFigura = true;
                            }
                            else if (r.Status == TaskStatus.Faulted)
                            {
                                string mensagem = ApiExceptionHelper.GetException(r.Exception, out HttpStatusCode httpStatusCode, out _, out _);

                                if (httpStatusCode == HttpStatusCode.GatewayTimeout || httpStatusCode == HttpStatusCode.Forbidden)
                                {
                                    SemConexao = true;
                                    MsgSemConexao = mensagem;
                                }
                                else
                                {
                                    NoRecords = true;
                                }
                            }
                            else
                            {
                                NoRecords = true;
                            }

                            IsBusy = false;
                        });
                    });
                }
                catch
                {
                    // This catches only exceptions thrown while creating the client or starting
                    // the call. These flags are set from the worker thread, not the main thread.
                    NoRecords = true;
                    IsBusy = false;
                }
            });
        }
        #endregion
    }
}

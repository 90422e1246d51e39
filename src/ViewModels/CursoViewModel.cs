/*
 * Loads the courses of one category from the REST API and gives them to the bound page, together
 * with flags for an empty result and for a lost connection. OnNavigatedTo reads the category id
 * and starts DataBind. DataBind calls ICurso through Refit on a worker thread and posts every
 * property change back to the main thread. IsBusy is raised at the start and cleared on the main
 * thread at the end of the continuation or in the catch block.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Prism.DryIoc;
using Prism.Navigation;
using Prism.Services;
using Refit;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class CursoViewModel : ViewModelBase
    {
        /// <summary>
        /// Set to true when a load fails with a status treated as a lost connection; MsgSemConexao
        /// then holds the message for that failure.
        /// </summary>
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
            get => _msgSemConexao;
            set
            {
                _msgSemConexao = value;
                RaisePropertyChanged("MsgSemConexao");
            }
        }


        private ObservableCollection<Curso> _cursos;
        public ObservableCollection<Curso> Cursos
        {
            get { return _cursos; }
            set
            {
                this._cursos = value;
                RaisePropertyChanged("Cursos");
            }
        }

        private bool _noRecords;
        public bool NoRecords
        {
            get { return _noRecords; }
            set
            {
                _noRecords = value;
                this.RaisePropertyChanged("NoRecords");
            }
        }

        private IPageDialogService _pageDialogService;
        public CursoViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, true)
        {
            _pageDialogService = pageDialogService;
            TituloNavbar = "Cursos";
            VoltarCommand = new Command(async () => { await ExecuteVoltar(); });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            long idCategoria;
            // A missing idCategoria leaves the value at 0, and that 0 is still sent to the API.
            parameters.TryGetValue("idCategoria", out idCategoria);

            base.OnNavigatedTo(parameters);
            // DataBind is not awaited, so navigation finishes while the request is still running.
            DataBind(idCategoria);
        }

        public async Task Detalhar(string urlCurso)
        {
            Device.OpenUri(new Uri(urlCurso));
        }

        public async Task DataBind(long idCategoria)
        {
            IsBusy = true;
            // The Refit call inside is chained with ContinueWith rather than awaited, so this
            // Task.Run returns once the request has started; the result is handled entirely in the
            // continuation.
            await Task.Run(() =>
            {
                try
                {
                    RestService.For<ICurso>(App.httpClient)
                        .RecuperarCursos(idCategoria).ContinueWith((r) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Only a completed call with at least one course replaces Cursos;
                                // a completed call with an empty list falls to the else branch and
                                // sets NoRecords.
                                if (r.Status == TaskStatus.RanToCompletion && r.Result.Count > 0)
                                {
                                    Cursos = new ObservableCollection<Curso>(r.Result);
                                }
                                else
                                {
                                    if (r.Status == TaskStatus.Faulted)
                                    {
                                        var message = ApiExceptionHelper.GetException(r.Exception, out var statusCode, out _, out _);
                                        // A 504 GatewayTimeout or a 403 Forbidden is reported as
                                        // no connection, using the helper's message: a timed-out
                                        // request shows SemConexao and its text instead of the
                                        // empty-list state. Any other failure status only sets
                                        // NoRecords.
                                        if (statusCode == HttpStatusCode.GatewayTimeout || statusCode == HttpStatusCode.Forbidden)
                                        {
                                            SemConexao = true;                                            
                                            MsgSemConexao = message;
                                        } else
                                        {
                                            NoRecords = true;
                                        }
                                    }
                                    else
                                    {
                                        // Reached for a canceled call and, through the outer else,
                                        // also covers a completed call that returned no courses.
                                        NoRecords = true;
                                    }
                                }
                                IsBusy = false;
                            });
                        });
                }
                catch(Exception e)
                {
                    // Catches exceptions raised while building the client or starting the request,
                    // shows the exception text in an alert, and ends the busy state on the main
                    // thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _pageDialogService.DisplayAlertAsync("Atenção", e.Message, "OK");
                        NoRecords = true;
                        IsBusy = false;
                    });
                }
            });
        }
    }
}

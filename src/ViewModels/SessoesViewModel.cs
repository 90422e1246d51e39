/*
 * Loads the list of court sessions page by page and offers each session's documents and video
 * through an action sheet. The constructor starts DataBind directly, so the first page is
 * requested when the view model is created rather than on navigation. DataBind splits each page:
 * the first live session goes to SessaoAoVivo for a separate banner, and the rest are appended to
 * Sessoes. NoRecords, EndRecords and the no-connection flags are updated on the main thread.
 * ExecuteSessao builds buttons only for the links a session has; they open PDFs in PdfViewerPage,
 * the virtual agenda through Launcher, and the video in SessaoAoVivoPage.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading.Tasks;
using BelriTia.ServiceApi.Interface;
using BelriTia.Helpers;
using System.Linq;
using Refit;
using Xamarin.Forms;
using Prism.Navigation;
using static BelriTia.Helpers.Constants;
using Prism.Services;
using Xamarin.Essentials;

namespace BelriTia.ViewModels
{
    public class SessoesViewModel : ViewModelBase
    {
        private ObservableCollection<Model.Sessao> _sessoes;
        private Model.Sessao _sessaoAoVivo;
        private bool _exibeSessaoAovivo;
        private bool _noRecords;
        private IPageDialogService _dialogService;
        /// <summary>
        /// Set only when a request fails with a gateway timeout, together with MsgSemConexao, which
        /// holds the helper's message.
        /// </summary>
        private bool _semConexao;
        private string _msgSemConexao;

        public bool SemConexao
        {
            get { return _semConexao; }
            set
            {
                _semConexao = value;
                RaisePropertyChanged("SemConexao");
            }
        }

        public string MsgSemConexao
        {
            get { return _msgSemConexao; }
            set
            {
                _msgSemConexao = value;
                RaisePropertyChanged("MsgSemConexao");
            }
        }

        public ObservableCollection<Model.Sessao> Sessoes
        {
            get { return _sessoes; }
            set
            {
                _sessoes = value;
                RaisePropertyChanged("Sessoes");
            }
        }

        public Model.Sessao SessaoAoVivo
        {
            get { return _sessaoAoVivo; }
            set
            {
                _sessaoAoVivo = value;
                RaisePropertyChanged("SessaoAoVivo");
            }
        }

        /// <summary>
        /// Starts false in the constructor and becomes true when a page contains a live session;
        /// while true, it keeps NoRecords from being set on an empty list.
        /// </summary>
        public bool ExibeSessaoAovivo
        {
            get { return _exibeSessaoAovivo; }
            set
            {
                _exibeSessaoAovivo = value;
                RaisePropertyChanged("ExibeSessaoAovivo");
            }
        }

        public bool NoRecords
        {
            get { return _noRecords; }
            set
            {
                _noRecords = value;
                RaisePropertyChanged("NoRecords");
            }
        }

        /// <summary>
        /// Offset sent with each request, which asks for MAX_RECORDS items.
        /// </summary>
        public int StartRecord { get; set; }
        /// <summary>
        /// Once true, DataBind returns without making a request.
        /// </summary>
        public bool EndRecords { get; set; }

        public Command SessaoAoVivoCommand { get; set; }

        public const int MAX_RECORDS = 20;

        public SessoesViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, true)
        {
            _dialogService = dialogService;

            TituloNavbar = "Sessões";
            Sessoes = new ObservableCollection<Model.Sessao>();
            ExibeSessaoAovivo = false;
            VoltarCommand = new Command(async () => await ExecuteVoltar());
            // Built as Command<object>, so the tapped session arrives as the command parameter.
            SessaoAoVivoCommand = new Command<object>(async (p) => await ExecuteSessao(p));

            // Not awaited: the constructor returns while the request runs, with IsBusy already
            // true.
            DataBind();
        }

        public async Task ExecuteSessao(object commandParameter)
        {
            Model.Sessao sessao = (commandParameter as Model.Sessao);

            // The virtual agenda is opened through Launcher, so only this link is parsed into a
            // Uri; the other links go to the in-app PDF viewer.
            var actionButtonPautaSessaoVirtual = sessao.Virtual ? ActionSheetButton.CreateButton("PAUTA DA SESSÃO VIRTUAL", async () =>
            {
                await Launcher.OpenAsync(new Uri(sessao.PautaSessaoVirtual));
            }) : null;

            var actionButtonPauta = sessao.Pauta != null ? ActionSheetButton.CreateButton("PAUTA", async () =>
            {

                var navegarParams = new NavigationParameters();
                navegarParams.Add("url", sessao.Pauta);
                navegarParams.Add("titulo", "Pauta");

                await NavigationService.NavigateAsync("PdfViewerPage", navegarParams);
            }) : null;

            var actionButtonDeliberacoes = sessao.Deliberacoes != null ? ActionSheetButton.CreateButton("DELIBERAÇÕES", async () =>
            {

                var navegarParams = new NavigationParameters();
                navegarParams.Add("url", sessao.Deliberacoes);
                navegarParams.Add("titulo", "Deliberações");

                await NavigationService.NavigateAsync("PdfViewerPage", navegarParams);
            }) : null;

            // The label gains " AO VIVO" for a live session. The button needs a VideoId but passes
            // IframeUrlAoVivo, which SessaoAoVivoPage renders as HTML.
            var actionButtonVideo = sessao.VideoId != null ? ActionSheetButton.CreateButton("ASSISTIR À SESSÃO" + (sessao.AoVivo ? " AO VIVO" : ""), () =>
            {
                var navegarParams = new NavigationParameters();
                navegarParams.Add("IframeUrlAoVivo", sessao.IframeUrlAoVivo);

                NavigationService.NavigateAsync("SessaoAoVivoPage", navegarParams);
            }) : null;

            var actionButtonAta = sessao.Ata != null ? ActionSheetButton.CreateButton("ATA DA SESSÃO", async () =>
            {

                var navegarParams = new NavigationParameters();
                navegarParams.Add("url", sessao.Ata);
                navegarParams.Add("titulo", "Ata da sessão");

                await NavigationService.NavigateAsync("PdfViewerPage", navegarParams);
            }) : null;

            // Cancel only dismisses the sheet.
            var actionButtonCancelar = ActionSheetButton.CreateCancelButton("Cancelar", () =>
            {
            });

            // A session with any button, the virtual agenda alone among them, shows the sheet.
            if ((actionButtonPautaSessaoVirtual != null) ||
                (actionButtonPauta != null) ||
                (actionButtonDeliberacoes != null) ||
                (actionButtonVideo != null) ||
                (actionButtonAta != null))
            {
                await _dialogService.DisplayActionSheetAsync(sessao.Descricao,
                    actionButtonPautaSessaoVirtual,
                    actionButtonPauta,
                    actionButtonDeliberacoes,
                    actionButtonVideo,
                    actionButtonAta,
                    actionButtonCancelar
                );
            }
        }

        public async Task DataBind(bool showBusy = true)
        {
            // A page shorter than MAX_RECORDS, live session included, means the last page has been
            // read.
            if (EndRecords)
            {
                return;
            }

            // Passing false loads without turning the busy indicator on.
            IsBusy = showBusy;

            await Task.Run(async () =>
            {
                try
                {
                    // The continuation handles every outcome and only queues work, so the awaited
                    // chain does not rethrow request failures; the catch below sees only errors
                    // thrown while starting the request.
                    await RestService
                        .For<ISessoes>(App.httpClient)
                        .GetSessoes(StartRecord, MAX_RECORDS)
                        .ContinueWith(r =>
                        {
                            // The list and the flags are bound, so they are changed on the main
                            // thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (r.Status == TaskStatus.RanToCompletion)
                                {
                                    // Only the first live session is kept for the banner. Live
                                    // sessions never enter Sessoes, but they count in the page size.
                                    EndRecords = r.Result.Count < MAX_RECORDS;
                                    // Example: a page of 20 with one live session keeps EndRecords
                                    // false, shows the banner and appends 19 rows, while a page of
                                    // 7 ends paging.
                                    if (r.Result.Any(x => x.AoVivo))
                                    {
                                        SessaoAoVivo = r.Result.Where(x => x.AoVivo).FirstOrDefault();
                                        ExibeSessaoAovivo = true;
                                    }
                                    var outrasSessoes = r.Result.Where(x => !x.AoVivo);

                                    foreach (Model.Sessao sessao in outrasSessoes)
                                    {
                                        Sessoes.Add(sessao);
                                    }

                                    // The empty state appears only when there is neither a list
                                    // row nor a live banner.
                                    if (Sessoes.Count == 0 && !ExibeSessaoAovivo)
                                    {
                                        NoRecords = true;
                                    }
                                    return;
                                }
                                if (r.Status == TaskStatus.Faulted)
                                {
                                    string erro = ApiExceptionHelper.GetException(r.Exception, out HttpStatusCode statusCode, out _, out _);

                                    // A gateway timeout is treated as no connection and keeps the
                                    // helper's message; any other fault shows the empty state.
                                    if (statusCode == HttpStatusCode.GatewayTimeout)
                                    {
                                        SemConexao = true;
                                        MsgSemConexao = erro;
                                        return;
                                    }
                                    else
                                    {
                                        NoRecords = true;
                                        return;
                                    }
                                }
                                // Reached only for a cancelled request, which also shows the empty
                                // state.
                                NoRecords = true;

                            });
                        });
                }
                catch (Exception ex)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A failure before any response keeps the empty state hidden when a live
                        // banner is already shown.
                        NoRecords = !ExibeSessaoAovivo;
                    });
                }
                finally
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Queued after the continuation's own main-thread work has been queued.
                        IsBusy = false;
                    });
                }
            });
        }
    }
}

/*
 * Shows the details of one process and routes to its sub-pages. OnNavigatedTo takes the process id
 * and an optional follow state, sets the icon from that state at once, and starts DataBind.
 * DataBind fetches the process through IProcesso and fills the display strings and visibility
 * flags on the main thread. The tab commands each navigate to a page with the same IdProcesso, and
 * the favorite command opens a popup with IdProcesso and the current acompanhando value.
 * OnNavigatedTo, DataBind and ExecuteFavorito all share the acompanhando field, and the last
 * writer wins.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Prism.Navigation;
using Refit;
using BelriTia.ServiceApi.Interface;
using Prism.Services;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class DetalhesProcessoViewModel : ViewModelBase
    {
        /// <summary>
        /// Set when the process could not be loaded; it is shown in place of the details.
        /// </summary>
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

        /// <summary>
        /// Stays false until a load succeeds, which keeps the details hidden while their fields are
        /// still empty.
        /// </summary>
        private bool _exibeDetalhes;
        public bool ExibeDetalhes
        {
            get { return _exibeDetalhes; }
            set
            {
                _exibeDetalhes = value;
                this.RaisePropertyChanged("ExibeDetalhes");
            }
        }

        /// <summary>
        /// True when the loaded process enables at least one of its tabs; DataBind lists the flags
        /// it checks.
        /// </summary>
        private bool _exibeAbas;
        public bool ExibeAbas
        {
            get { return _exibeAbas; }
            set
            {
                _exibeAbas = value;
                this.RaisePropertyChanged("ExibeAbas");
            }
        }

        private string _descricao;
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                this.RaisePropertyChanged("Descricao");
            }
        }

        private string _descricaoProtocolo;
        public string DescricaoProtocolo
        {
            get { return _descricaoProtocolo; }
            set
            {
                _descricaoProtocolo = value;
                this.RaisePropertyChanged("DescricaoProtocolo");
            }
        }

        /// <summary>
        /// Holds the receipt date of the last movement when it has one, and otherwise its movement
        /// date.
        /// </summary>
        private DateTime _dataUltimaMovimentacao;
        public DateTime DataUltimaMovimentacao
        {
            get { return _dataUltimaMovimentacao; }
            set
            {
                _dataUltimaMovimentacao = value;
                this.RaisePropertyChanged("DataUltimaMovimentacao");
            }
        }

        private string _unidadeGestora;
        public string UnidadeGestora
        {
            get { return _unidadeGestora; }
            set
            {
                _unidadeGestora = value;
                this.RaisePropertyChanged("UnidadeGestora");
            }
        }

        private string _cobranca;
        public string Cobranca
        {
            get { return _cobranca; }
            set
            {
                _cobranca = value;
                this.RaisePropertyChanged("Cobranca");
            }
        }

        private Model.Processo _processo;
        public Model.Processo Processo
        {
            get { return _processo; }
            set
            {
                _processo = value;
                this.RaisePropertyChanged("Processo");
            }
        }

        /// <summary>
        /// Each Exibe flag below hides its row when the matching value is missing or empty.
        /// </summary>
        private bool _exibeRelator;
        public bool ExibeRelator
        {
            get { return _exibeRelator; }
            set
            {
                _exibeRelator = value;
                this.RaisePropertyChanged("ExibeRelator");
            }
        }

        private bool _exibeCobranca;
        public bool ExibeCobranca
        {
            get { return _exibeCobranca; }
            set
            {
                _exibeCobranca = value;
                this.RaisePropertyChanged("ExibeCobranca");
            }
        }

        private bool _exibeProtocolo;
        public bool ExibeProtocolo
        {
            get { return _exibeProtocolo; }
            set
            {
                _exibeProtocolo = value;
                this.RaisePropertyChanged("ExibeProtocolo");
            }
        }

        private bool _exibeUnidadeGestora;
        public bool ExibeUnidadeGestora
        {
            get { return _exibeUnidadeGestora; }
            set
            {
                _exibeUnidadeGestora = value;
                this.RaisePropertyChanged("ExibeUnidadeGestora");
            }
        }

        /// <summary>
        /// Holds either "solid" or "regular": "solid" when acompanhando is true, "regular" when it
        /// is false or null.
        /// </summary>
        private string _tipoIcone;
        public string TipoIcone
        {
            get => _tipoIcone;
            set
            {
                _tipoIcone = value;
                this.RaisePropertyChanged("TipoIcone");
            }
        }

        private string _textoAcompanhaProcesso;

        public string TextoAcompanhaProcesso
        {
            get => _textoAcompanhaProcesso;
            set
            {
                _textoAcompanhaProcesso = value;
                RaisePropertyChanged("TextoAcompanhaProcesso");
            }
        }

        /// <summary>
        /// Set only from a positive navigation parameter; every navigation command and the popup
        /// pass this value on.
        /// </summary>
        public long IdProcesso { get; set; }
        public Command MovimentacoesCommand { get; set; }
        public Command DocumentosCommand { get; set; }
        public Command ApensosCommand { get; set; }        
        public Command AcervoCommand { get; set; }        
        public Command ComunicacoesCommand { get; set; }
        public Command PautasAtasCommand { get; set; }
        public Command DeliberacoesCommand { get; set; }


        public Command FavoritoCommand { get; set; }

        /// <summary>
        /// Follow state of the process: null while unknown, then set from the navigation parameter
        /// and overwritten by the value the API returns.
        /// </summary>
        bool? acompanhando = null;

        IPopupNavigation popupNavigation;
        IPageDialogService dialogService;

        public DetalhesProcessoViewModel(INavigationService navigationService, IPageDialogService dialogService, IPopupNavigation popupNavigation)
            : base(navigationService, true)
        {
            this.popupNavigation = popupNavigation;
            this.dialogService = dialogService;
            TituloNavbar = "Processo";
            TipoIcone = "regular";
            VoltarCommand = new Command(async () => { await ExecuteVoltar(); });
            // The tab commands run through CommandBase, which also receives the command itself,
            // and their CanExecute returns IsNotBusy, so it reports false while a load is running.
            MovimentacoesCommand = new Command(async () => { await CommandBase(ExecuteMovimentacoes, MovimentacoesCommand); }, () => IsNotBusy);
            DocumentosCommand = new Command(async () => { await CommandBase(ExecuteDocumentos, DocumentosCommand); }, () => IsNotBusy);
            ApensosCommand = new Command(async () => { await CommandBase(ExecuteApensos, ApensosCommand); }, () => IsNotBusy);
            AcervoCommand = new Command(async () => { await CommandBase(ExecuteAcervo, AcervoCommand); }, () => IsNotBusy);
            ComunicacoesCommand = new Command(async () => { await CommandBase(ExecuteComunicacao, ComunicacoesCommand); }, () => IsNotBusy);
            PautasAtasCommand = new Command(async () => { await CommandBase(ExecutePautasAtas, PautasAtasCommand); }, () => IsNotBusy);
            DeliberacoesCommand = new Command(async () => { await CommandBase(ExecuteDeliberacoes, DeliberacoesCommand); }, () => IsNotBusy);
            // Not gated on IsNotBusy, so it can run while the details are still loading, with
            // whatever acompanhando holds at that moment.
            FavoritoCommand = new Command(async () => { await ExecuteFavorito(); });
        }

        private async Task ExecuteFavorito()
        {
            // Following a process needs a logged-in user; without one, only an alert is shown and
            // no popup opens.
            if (Helpers.Settings.UsuarioLogado == null)
            {
                await dialogService.DisplayAlertAsync("Atenção", "Para poder acompanhar as tramitações deste processo você precisa efetuar o login.", "OK");
            }
            else
            {
                // The popup gets the id and the current follow state, which may still be null if
                // neither the parameters nor a load has set it.
                await popupNavigation.PushAsync(new Views.AnotacaoAcompanhamentoProcessoPage(IdProcesso, acompanhando));
            }
        }

        private async Task ExecuteMovimentacoes()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("IdProcesso", IdProcesso);
            await NavigationService.NavigateAsync("MovimentacaoPage", parameters);
        }

        /// <summary>
        /// Documents and archive both open ProcessoDocumentosPage; they differ only in the Acervo
        /// parameter, which is false here and true in ExecuteAcervo.
        /// </summary>
        private async Task ExecuteDocumentos()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("IdProcesso", IdProcesso);
            parameters.Add("Acervo", false);
            await NavigationService.NavigateAsync("ProcessoDocumentosPage", parameters);
        }

        private async Task ExecuteApensos()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("IdProcesso", IdProcesso);
            // Apensos open ResultadoConsultaProcessoPage with only this IdProcesso as the
            // parameter.
            await NavigationService.NavigateAsync("ResultadoConsultaProcessoPage", parameters);
        }

        private async Task ExecuteAcervo()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("IdProcesso", IdProcesso);
            parameters.Add("Acervo", true);
            await NavigationService.NavigateAsync("ProcessoDocumentosPage", parameters);
        }

        private async Task ExecuteComunicacao()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("IdProcesso", IdProcesso);
            await NavigationService.NavigateAsync("ComunicacaoAtoProcessualPage", parameters);
        }

        private async Task ExecutePautasAtas()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("IdProcesso", IdProcesso);
            await NavigationService.NavigateAsync("ProcessoSessaoPage", parameters);

        }

        private async Task ExecuteDeliberacoes()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("IdProcesso", IdProcesso);
            await NavigationService.NavigateAsync("DeliberacaoPage", parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Navigation without parameters keeps the current state and does not reload.
            if (parameters.Count > 0)
            {
                long idProcesso;
                parameters.TryGetValue("IdProcesso", out idProcesso);
                // The explicit bool? type argument lets a missing key leave acompanhando null
                // instead of false.
                parameters.TryGetValue<bool?>("acompanhando", out acompanhando);

                if (acompanhando.HasValue)
                {
                    // The icon is set from the caller's value right away, before the API answers;
                    // a successful DataBind later replaces it.
                    TipoIcone = acompanhando.Value ? "solid" : "regular";
                }

                // An id of 0 or below, which includes a missing key, keeps the previous IdProcesso
                // and skips the load.
                if (idProcesso > 0)
                {
                    IdProcesso = idProcesso;
                    // Started without await, so base.OnNavigatedTo runs while the request is in
                    // flight.
                    DataBind(true);
                }
            }

            base.OnNavigatedTo(parameters);
        }

        public async Task DataBind(bool showBusy = true)
        {
            // With showBusy false, the load runs without raising the busy state, although the
            // finally block still sets IsBusy to false.
            IsBusy = showBusy;
            await Task.Run(async () =>
            {
                try
                {
                    var api = RestService.For<IProcesso>(App.httpClient);
                    Model.Processo processo = null;

                    // The continuation handles both outcomes, so awaiting it completes normally
                    // even when GetProcesso fails; failure is signalled through NoRecords, not
                    // through an exception.
                    await api.GetProcesso(IdProcesso)
                                     .ContinueWith((r) =>
                                     {
                                         if (r.Status == TaskStatus.RanToCompletion)
                                         {
                                             processo = r.Result;

                                             Device.BeginInvokeOnMainThread(() =>
                                             {
                                                 // The follow state from the server overrides the one
                                                 // taken from the navigation parameters.
                                                 acompanhando = processo.Acompanhando;
                                                 // A null or false Acompanhando gives "regular"; only
                                                 // true gives "solid".
                                                 TipoIcone = (processo.Acompanhando == null || !processo.Acompanhando.Value) ? "regular" : "solid";

                                                 Descricao = "Processo " + processo.NumeroCompletoProcesso;
                                                 DescricaoProtocolo = processo.NumeroCompletoProtocolo + " - " + processo.AssuntoProtocolo;
                                                 // Uses DataRecebimento when it has a value and
                                                 // DataMovimentacao otherwise; a last movement with
                                                 // no receipt date therefore shows its movement date.
                                                 DataUltimaMovimentacao = processo.UltimaMovimentacao.DataRecebimento.HasValue ? processo.UltimaMovimentacao.DataRecebimento.Value : processo.UltimaMovimentacao.DataMovimentacao;
                                                 // The entries are joined with ", ", so two units A
                                                 // and B show "A, B", while an empty list gives ""
                                                 // and hides the row below.
                                                 UnidadeGestora = string.Join(", ", processo.UnidadeGestora);
                                                 Cobranca = string.Join(", ", processo.Cobranca);

                                                 ExibeRelator = !string.IsNullOrEmpty(processo.Relator);
                                                 // Tested on the joined string, so an empty Cobranca
                                                 // list hides the row.
                                                 ExibeCobranca = !string.IsNullOrEmpty(Cobranca);
                                                 ExibeProtocolo = !string.IsNullOrEmpty(processo.NumeroCompletoProtocolo);
                                                 ExibeUnidadeGestora = !string.IsNullOrEmpty(UnidadeGestora);
                                                 Processo = processo;

                                                 // True if any one of the nine tab flags is set; when
                                                 // all nine are false, the tab area is hidden.
                                                 ExibeAbas = processo.ExibirAbaApensos ||
                                                                            processo.ExibirAbaComunicacoesAtosProcessuais ||
                                                                            processo.ExibirAbaDeliberacaoColegiado ||
                                                                            processo.ExibirAbaDocumento ||
                                                                            processo.ExibirAbaDocumentoAcervo ||
                                                                            processo.ExibirAbaMovimentacoes ||
                                                                            processo.ExibirAbaRecursos ||
                                                                            processo.ExibirAbaSessao ||
                                                                            processo.ExibirAbaVideosProcesso;

                                                 // The title changes from "Processo" to the full
                                                 // description, "Processo " followed by
                                                 // NumeroCompletoProcesso.
                                                 TituloNavbar = Descricao;
                                                 // Set once the fields above are filled.
                                                 ExibeDetalhes = true;
                                             });
                                         }
                                         else
                                         {
                                             // A faulted or canceled request shows the empty state
                                             // instead of the details.
                                             Device.BeginInvokeOnMainThread(() => NoRecords = true);
                                         }
                                     });
                }
                catch
                {
                    // Covers exceptions thrown before the continuation is attached, such as while
                    // building the Refit client.
                    NoRecords = true;
                }
                finally
                {
                    // Queued on every path, so the busy state ends after success, failure or an
                    // exception.
                    Device.BeginInvokeOnMainThread(() => IsBusy = false);
                }
            });

        }

    }

}

/*
 * Shows one protocol, found by its number and year, with links to its movements and, when it has
 * one, to its process. OnNavigatedTo stores Numero, Ano and the optional follow state, and starts
 * DataBind only while no protocol id has been loaded. DataBind fetches the protocol through
 * IProtocolo and, on the main thread, fills Protocolo, IdProtocolo, the icon and the visibility
 * flags. The favorite command hands IdProtocolo and the shared acompanhando value to a popup page.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Refit;
using BelriTia.ServiceApi.Interface;
using Prism.Services;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class DetalhesProtocoloViewModel : ViewModelBase
    {
        private Model.Protocolo _protocolo;
        public Model.Protocolo Protocolo
        {
            get { return _protocolo; }
            set
            {
                _protocolo = value;
                this.RaisePropertyChanged("Protocolo");
            }
        }

        private bool _exibeProcesso;
        public bool ExibeProcesso
        {
            get { return _exibeProcesso; }
            set
            {
                _exibeProcesso = value;
                this.RaisePropertyChanged("ExibeProcesso");
            }
        }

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

        private string _textoAcompanhaProtocolo;

        public string TextoAcompanhaProtocolo
        {
            get => _textoAcompanhaProtocolo;
            set
            {
                _textoAcompanhaProtocolo = value;
                RaisePropertyChanged("TextoAcompanhaProtocolo");
            }
        }

        /// <summary>
        /// Stays 0 until a load succeeds and then holds the loaded protocol's Id; OnNavigatedTo
        /// uses it to decide whether to load.
        /// </summary>
        public long IdProtocolo { get; set; }
        public Command MovimentacoesCommand { get; set; }
        public Command ProcessoCommand { get; set; }
        public Command FavoritoCommand { get; set; }

        /// <summary>
        /// Lookup key read from the navigation parameters; DataBind sends numero and ano to
        /// GetProtocolo, and a missing key leaves the value at 0.
        /// </summary>
        int numero;
        int ano;
        /// <summary>
        /// Null while unknown; set from the navigation parameter and then from the loaded protocol.
        /// </summary>
        bool? acompanhando;

        IPageDialogService _dialogService;
        IPopupNavigation popupNavigation;
        public DetalhesProtocoloViewModel(INavigationService navigationService, IPageDialogService dialogService, IPopupNavigation popupNavigation)
            : base(navigationService, true)
        {
            this.popupNavigation = popupNavigation;
            _dialogService = dialogService;
            TituloNavbar = "Protocolo";
            TipoIcone = "regular";
            // The movement and process commands can execute only while IsNotBusy; the favorite and
            // back commands are not gated.
            MovimentacoesCommand = new Command(async () => { await CommandBase(ExecuteMovimentacoes, MovimentacoesCommand); }, () => IsNotBusy);
            ProcessoCommand = new Command(async () => { await CommandBase(ExecuteProcesso, ProcessoCommand); }, () => IsNotBusy);
            VoltarCommand = new Command(async () => { await ExecuteVoltar(); });
            FavoritoCommand = new Command(async () => { await ExecuteFavorito(); });
        }

        private async Task ExecuteFavorito()
        {
            // Following a protocol needs a logged-in user; without one, only an alert appears.
            if (Helpers.Settings.UsuarioLogado == null)
            {
                await _dialogService.DisplayAlertAsync("Atenção", "Para poder acompanhar as tramitações deste protocolo você precisa efetuar o login.", "OK");
            }
            else
            {
                await popupNavigation.PushAsync(new Views.AnotacaoAcompanhamentoProtocoloPage(IdProtocolo, acompanhando));
            }
        }

        private async Task ExecuteMovimentacoes()
        {
            NavigationParameters parameters = new NavigationParameters();
            // Uses the key IdProtocolo, while the process page sends IdProcesso to the same
            // MovimentacaoPage.
            parameters.Add("IdProtocolo", Protocolo.Id);
            await NavigationService.NavigateAsync("MovimentacaoPage", parameters);
        }

        private async Task ExecuteProcesso()
        {
            NavigationParameters parameters = new NavigationParameters();
            // Reads IdProcesso.Value, which holds a value only in the case where ExibeProcesso was
            // set to true.
            parameters.Add("IdProcesso", this.Protocolo.IdProcesso.Value);
            await NavigationService.NavigateAsync("DetalhesProcesso", parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.Count > 0)
            {
                parameters.TryGetValue("Numero", out numero);
                parameters.TryGetValue("Ano", out ano);
                parameters.TryGetValue<bool?>("acompanhando", out acompanhando);

                if (acompanhando.HasValue)
                {
                    // Sets the icon from the caller's value before the API answers; a successful
                    // load replaces it.
                    TipoIcone = acompanhando.Value ? "solid" : "regular";
                }

                // Loads only while no protocol has been stored. Once IdProtocolo is positive,
                // later navigations to this page keep the loaded protocol, even when they carry a
                // new Numero and Ano.
                if (IdProtocolo <= 0)
                {
                    DataBind();
                }
            }

            base.OnNavigatedTo(parameters);
        }

        public async Task DataBind()
        {
            IsBusy = true;
            await Task.Run(async () =>
            {
                try
                {
                    await RestService.For<IProtocolo>(App.httpClient)
                                  .GetProtocolo(numero, ano)
                                  .ContinueWith((r) =>
                                  {
                                      // The continuation runs on a worker thread and sets the
                                      // bound properties on the main thread.
                                      Device.BeginInvokeOnMainThread(() =>
                                      {
                                          // A completed call that returns null is handled like a
                                          // failure by the check below.
                                          if (r.Status == TaskStatus.RanToCompletion && r.Result != null)
                                          {
                                              Protocolo = r.Result;
                                              IdProtocolo = Protocolo.Id;
                                              acompanhando = Protocolo.Acompanhando;
                                              // Only a true Acompanhando gives "solid"; null or
                                              // false gives "regular".
                                              TipoIcone = Protocolo.Acompanhando != null && Protocolo.Acompanhando == true ? "solid" : "regular";
                                          
                                              // The link to the process shows only when the
                                              // protocol has an IdProcesso.
                                              ExibeProcesso = Protocolo.IdProcesso.HasValue;                                          

                                              ExibeDetalhes = Protocolo != null;
                                              // The title becomes "Protocolo " followed by
                                              // NumeroCompleto.
                                              TituloNavbar = "Protocolo " + Protocolo.NumeroCompleto;
                                          }

                                          // Sets NoRecords for a faulted or canceled call, or when
                                          // Protocolo is null.
                                          if (r.Status != TaskStatus.RanToCompletion || Protocolo == null)
                                          {
                                              NoRecords = true;
                                          }
                                      });
                                  });
                }
                catch (Exception ex)
                {
                    // For exceptions raised before the continuation is attached, the page goes
                    // back first and the alert is shown afterwards.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        NoRecords = true;
                        await NavigationService.GoBackAsync();
                        await _dialogService.DisplayAlertAsync("Atenção", "Não foi possível carregar o protocolo solicitado.", "OK");
                    });
                }
                finally
                {
                    // Queued on every path, so IsBusy ends after success, failure or an exception.
                    Device.BeginInvokeOnMainThread(() => IsBusy = false);
                }
            });

        }

    }
}

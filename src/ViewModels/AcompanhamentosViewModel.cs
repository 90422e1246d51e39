/*
 * Loads the user's followed processes and protocols into two bound lists on one screen, lets the
 * user switch between them, and opens the details of either. Each navigation to the page starts
 * both loaders. Each loader fetches from the service on a background task, then adds the results
 * and updates the empty-state flags on the main thread. DadosJaCarregados records that a load has
 * happened, so a later visit starts from fresh collections. The tap commands flip paired bold and
 * visibility flags so that only one list shows at a time.
 */
using System;
using System.Collections.ObjectModel; 
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Refit;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using BelriTia.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class AcompanhamentosViewModel : ViewModelBase
    {
        private ObservableCollection<Processo> _processos;
        public ObservableCollection<Processo> processos { get => _processos; set { _processos = value; RaisePropertyChanged(nameof(processos)); } }

        private ObservableCollection<Protocolo> _protocolos;
        public ObservableCollection<Protocolo> protocolos { get => _protocolos; set { _protocolos = value; RaisePropertyChanged(nameof(protocolos)); } }

        private bool _noRecordsProcesso;
        public bool NoRecordsProcesso { get => _noRecordsProcesso; set { _noRecordsProcesso = value; RaisePropertyChanged(nameof(NoRecordsProcesso)); } }

        private bool _noRecordsProtocolo;
        public bool NoRecordsProtocolo { get => _noRecordsProtocolo; set { _noRecordsProtocolo = value; RaisePropertyChanged(nameof(NoRecordsProtocolo)); } }

        /// <summary>
        /// Set to true only when a fetch returns an empty list; nothing in this class sets it back
        /// to false.
        /// </summary>
        public bool EndRecordsProcesso { get; set; }
        public bool EndRecordsProtocolo { get; set; }

        /// <summary>
        /// Set by both loaders before they fetch, and checked in OnNavigatedTo.
        /// </summary>
        public bool DadosJaCarregados { get; set; }

        /// <summary>
        /// The process tab starts selected, bold and visible, while the protocol fields start at
        /// their defaults, None and false.
        /// </summary>
        private FontAttributes _processoAttributes = FontAttributes.Bold;
        public FontAttributes ProcessoAttributes { get => _processoAttributes; set => SetProperty(ref _processoAttributes, value); }

        private bool _processoVisible = true;
        public bool ProcessoVisible { get => _processoVisible; set => SetProperty(ref _processoVisible, value); }

        private FontAttributes _protocoloAttributes;
        public FontAttributes ProtocoloAttributes { get => _protocoloAttributes; set => SetProperty(ref _protocoloAttributes, value); }

        private bool _protocoloVisible;
        public bool ProtocoloVisible { get => _protocoloVisible; set => SetProperty(ref _protocoloVisible, value); }

        public Command TapProcessoCommand { get; set; }

        public Command TapProtocoloCommand { get; set; }

        public AcompanhamentosViewModel(INavigationService navigationService)
         : base(navigationService, true)
        {
            TituloNavbar = "Acompanhamentos";
            processos = new ObservableCollection<Processo>();
            protocolos = new ObservableCollection<Protocolo>();

            VoltarCommand = new Command(async () => await ExecuteVoltar());

            // Both commands can run only while IsNotBusy is true.
            TapProcessoCommand = new Command(async () => await CommandBase(TapProcessoExecute, TapProcessoCommand), () => IsNotBusy);

            TapProtocoloCommand = new Command(async () => await CommandBase(TapProtocoloExecute, TapProtocoloCommand), () => IsNotBusy);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // On a revisit the old collections are replaced rather than reused, so the new load
            // does not append to the previous results; the setters raise change notifications so
            // the view binds to the new instances.
            if (DadosJaCarregados)
            {
                processos = new ObservableCollection<Processo>();
                protocolos = new ObservableCollection<Protocolo>();
            }

            // Neither load is awaited, so both requests run at once and this method returns before
            // either finishes.
            DataBind();
            DataBindProtocolo();

            base.OnNavigatedTo(parameters);
        }

        public async Task Detalhar(long idProcesso)
        {
            var navigationParams = new NavigationParameters();
            navigationParams.Add("IdProcesso", idProcesso);

            await NavigationService.NavigateAsync("DetalhesProcesso", navigationParams);
        }

        /// <summary>
        /// Parses "number/year-suffix": for "12/34-5", split[0] "12" gives Numero 12, and "34-5"
        /// split on '-' gives Ano 34. Text without '/' throws IndexOutOfRangeException, non-numeric
        /// parts throw FormatException, and null or empty does nothing.
        /// </summary>
        public async Task DetalharProtocolo(string numeroCompleto)
        {
            if (!string.IsNullOrEmpty(numeroCompleto))
            {
                var split = numeroCompleto.Split('/');

                int numero = int.Parse(split[0]);

                int ano = int.Parse(split[1].Split('-').ToArray()[0]);

                var navigationParams = new NavigationParameters();
                navigationParams.Add("Numero", numero);
                navigationParams.Add("Ano", ano);
                navigationParams.Add("acompanhando", true);

                await NavigationService.NavigateAsync("DetalhesProtocolo", navigationParams);
            }

        }

        public async Task DataBind()
        {
            DadosJaCarregados = true;

            IsBusy = true;
            await Task.Run(async () =>
            {
                try
                {
                    try
                    {
                        // A Refit client is built on each call over the shared App.httpClient, and
                        // the request runs on the thread-pool task.
                        var proc = await Refit.RestService.For<IProcesso>(App.httpClient).GetProcessosAcompanhados();

                        // The collection is bound to the view, so items are added on the main
                        // thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            foreach (var item in proc)
                            {
                                processos.Add(item);
                            }

                            // EndRecords depends only on this response being empty, while
                            // NoRecords checks what the collection holds after the adds.
                            if (proc.Count == 0)
                            {
                                EndRecordsProcesso = true;
                            }

                            NoRecordsProcesso = processos.Count == 0;
                        });
                    }
                    catch
                    {
                        // Any failure of the request shows the empty state, and the collection
                        // keeps whatever it already held.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NoRecordsProcesso = true;
                        });
                    }
                }
                finally
                {
                    // Runs whether the fetch succeeded or failed; both loaders set and clear this
                    // same IsBusy flag.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }
            });
        }

        public async Task DataBindProtocolo()
        {
            DadosJaCarregados = true;

            IsBusy = true;
            await Task.Run(async () =>
            {
                try
                {
                    try
                    {
                        var prot = await Refit.RestService.For<IProtocolo>(App.httpClient).GetProtocolosAcompanhados();

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            foreach (var item in prot)
                            {
                                protocolos.Add(item);
                            }

                            if (prot.Count == 0)
                            {
                                EndRecordsProtocolo = true;
                            }

                            NoRecordsProtocolo = protocolos.Count == 0;
                        });
                    }
                    catch
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NoRecordsProtocolo = true;
                        });
                    }
                }
                finally
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }
            });
        }

        /// <summary>
        /// Shows the process list and bolds its tab while hiding the protocol list; with no await
        /// inside, the method completes synchronously.
        /// </summary>
        async Task TapProcessoExecute()
        {
            ProcessoAttributes = FontAttributes.Bold;
            ProcessoVisible = true;

            ProtocoloAttributes = FontAttributes.None;
            ProtocoloVisible = false;
        }

        /// <summary>
        /// Mirror of TapProcessoExecute, selecting the protocol list.
        /// </summary>
        async Task TapProtocoloExecute()
        {
            ProcessoAttributes = FontAttributes.None;
            ProcessoVisible = false;

            ProtocoloAttributes = FontAttributes.Bold;
            ProtocoloVisible = true;
        }
    }
}

/*
 * Runs a paged process search and shows the results, either for search filters or for the
 * processes attached to one process. OnNavigatedTo copies the filters or the attached-process id
 * from the navigation parameters and starts DataBind; a positive id switches both the title and
 * the endpoint. DataBind fetches pages of MAX_RECORDS on a worker thread and appends them to the
 * bound list on the main thread. A filter search with exactly one hit opens that process's details
 * at once through Detalhar.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BelriTia.ServiceApi.Interface;
using BelriTia.Helpers;
using Prism.Navigation;
using System.Linq;
using Refit;
using Xamarin.Forms;

using BelriTia.Model;

namespace BelriTia.ViewModels
{
    public class ResultadoConsultaProcessoViewModel : ViewModelBase
    {

        /// <summary>
        /// Page size sent to the API; also used to tell a final short page from a full one.
        /// </summary>
        public const int MAX_RECORDS = 20;
        private ObservableCollection<Processo> _processos;
        private bool _noRecords;
        /// <summary>
        /// Search filters passed unchanged to GetProcessos; any that were not supplied stay null.
        /// </summary>
        public string numero;
        public string ano;
        public string nome;
        public string procurador;
        public string cpf;
        public string oabProcurador;
        /// <summary>
        /// When positive, the view lists the processes attached to this id instead of search
        /// results.
        /// </summary>
        public long idProcessoApenso;

        public ObservableCollection<Model.Processo> processos
        {
            get { return _processos; }
            set
            {
                _processos = value;
                RaisePropertyChanged("processos");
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
        /// Offset sent with each page request.
        /// </summary>
        public int StartRecord { get; set; }
        public bool EndRecords { get; set; }

        public ResultadoConsultaProcessoViewModel(INavigationService navigationService)
            : base(navigationService, true)
        {
            TituloNavbar = "Resultado da busca por processos";

            processos = new ObservableCollection<Processo>();
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // An empty parameter set leaves the filters and the loaded list untouched and starts
            // no load.
            if (parameters.Count > 0)
            {
                parameters.TryGetValue<long>("IdProcesso", out idProcessoApenso);
                parameters.TryGetValue<string>("Numero", out numero);
                parameters.TryGetValue<string>("Ano", out ano);
                parameters.TryGetValue<string>("Nome", out nome);
                parameters.TryGetValue<string>("Procurador", out procurador);
                parameters.TryGetValue<string>("Cpf", out cpf);
                parameters.TryGetValue<string>("OabProcurador", out oabProcurador);

                if (idProcessoApenso > 0)
                {
                    TituloNavbar = "Processos apensados";
                }

                DataBind();
            }

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Opens DetalhesProcesso for the given id.
        /// </summary>
        public async Task Detalhar(long idProcesso)
        {
            var navegarParams = new NavigationParameters();
            navegarParams.Add("IdProcesso", idProcesso);
            await NavigationService.NavigateAsync("DetalhesProcesso", navegarParams);
        }

        public async Task DataBind(bool showBusy = true)
        {
            // A count that is not a multiple of MAX_RECORDS means a short page has already
            // arrived. For example, 35 % 20 = 15 ends paging, while a count of 0 or 40 fetches
            // again.
            if (processos.Count % MAX_RECORDS > 0)
            {
                EndRecords = true;
                return;
            }

            IsBusy = showBusy;

            await Task.Run(async () =>
            {
                try
                {
                    try
                    {
                        ICollection<Processo> processoResult = null;

                        var request = RestService.For<IProcesso>(App.httpClient);

                        if (idProcessoApenso > 0)
                        {
                            processoResult = await request.GetProcessosApensos(idProcessoApenso, StartRecord, MAX_RECORDS);
                        }
                        else
                        {
                            processoResult = await request.GetProcessos(numero, ano, nome, procurador, cpf, oabProcurador, StartRecord, MAX_RECORDS);
                        }

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // A single hit in a filter search opens its details directly; the item
                            // is still added to the list once that navigation call returns.
                            if (processoResult.Count == 1)
                            {
                                if (idProcessoApenso == 0)
                                {
                                    await Detalhar(processoResult.FirstOrDefault().IdProcesso);
                                }
                            }
                            foreach (Processo processo in processoResult)
                            {
                                processos.Add(processo);
                            }

                            // An empty page ends paging; NoRecords is set only when the whole list
                            // is still empty.
                            if (processoResult.Count == 0)
                            {
                                EndRecords = true;
                            }

                            if (processos.Count == 0)
                            {
                                NoRecords = true;
                            }
                        });

                    }
                    catch
                    {
                        // A failure shows the empty state rather than an error.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NoRecords = true;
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

    }
}

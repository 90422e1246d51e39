/*
 * Loads the movements of a process or of a protocol through the Refit IMovimentacao API and
 * numbers them for display. OnNavigatedTo stores the ids from the navigation parameters and starts
 * DataBind without awaiting it. DataBind calls the API off the UI thread and then refills
 * Movimentacoes on the main thread. NoRecords ends true after a failure or an empty result. IsBusy
 * is cleared on the main thread in every case.
 */
using Prism.Navigation;
using Refit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class MovimentacaoViewModel : ViewModelBase
    {
        /// <summary>
        /// idProcesso takes precedence; idProtocolo is used only when idProcesso has no value.
        /// </summary>
        public long? idProcesso;
        public long? idProtocolo;
        private ObservableCollection<Movimentacao> _movimentacoes;
        public ObservableCollection<Movimentacao> Movimentacoes
        {
            get => _movimentacoes;
            set
            {
                _movimentacoes = value;
                RaisePropertyChanged(nameof(Movimentacoes));
            }
        }

        private bool _noRecords;
        public bool NoRecords
        {
            get => _noRecords;
            set
            {
                _noRecords = value;
                RaisePropertyChanged(nameof(NoRecords));
            }
        }

        public MovimentacaoViewModel(INavigationService navigationService) : base(navigationService, true)
        {
            TituloNavbar = "Movimentações";
            Movimentacoes = new ObservableCollection<Movimentacao>();

            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // An absent key sets the id to null, so every navigation replaces both ids.
            parameters.TryGetValue("IdProcesso", out idProcesso);
            parameters.TryGetValue("IdProtocolo", out idProtocolo);
            base.OnNavigatedTo(parameters);

            DataBind();
        }

        public async Task DataBind()
        {
            IsBusy = true;
            await Task.Run(async () =>
            {
                try
                {
                    IMovimentacao api;
                    try
                    {
                        api = RestService.For<IMovimentacao>(App.httpClient);
                        List<Movimentacao> movimentacoes = null;
                        if (idProcesso.HasValue)
                        {
                            // A failed call sets NoRecords from a background thread and leaves
                            // movimentacoes null, so the main-thread block below also sets
                            // NoRecords.
                            await api.GetProcessoMovimentacao(idProcesso.Value).ContinueWith((r) =>
                            {
                                if (r.Status == TaskStatus.RanToCompletion)
                                {
                                    movimentacoes = r.Result;
                                }
                                else
                                {
                                    NoRecords = true;
                                }
                            });
                        }
                        else
                        {
                            // When neither id was passed, idProtocolo.Value throws; the catch
                            // below then sets NoRecords.
                            await api.GetProtocoloMovimentacao(idProtocolo.Value).ContinueWith((r) =>
                            {
                                if (r.Status == TaskStatus.RanToCompletion)
                                {
                                    movimentacoes = r.Result;
                                }
                                else
                                {
                                    NoRecords = true;
                                }
                            });
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (movimentacoes != null)
                            {
                                // Coming back to the page loads the list again in place of the old one.
                                Movimentacoes.Clear();
                                // Numbers count down from the total and are padded to at least two
                                // digits: three items become "03", "02", "01", while 120 items
                                // start at "120".
                                int lineNumber = movimentacoes.Count;
                                foreach (var movimentacao in movimentacoes)
                                {
                                    movimentacao.LineNumber = Convert.ToString(lineNumber--).PadLeft(2, '0');
                                    Movimentacoes.Add(movimentacao);
                                }
                                // True only when the API returned an empty list.
                                NoRecords = Movimentacoes.Count == 0;
                            }
                            else
                            {
                                NoRecords = true;
                            }
                        });
                    }
                    catch
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NoRecords = true;
                        });
                    }
                }
                finally
                {
                    // Runs after both success and failure, so the busy indicator always stops.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }
            });
        }
    }
}

/*
 * Loads the procedural-act communications for one process id received through navigation and
 * exposes them as a bindable collection with a no-records flag. OnNavigatedTo stores the id, then
 * starts DataBind without awaiting it. The web call runs on a thread-pool task, and every property
 * change is sent back to the UI thread. A failed request sets NoRecords and leaves the previous
 * collection in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Navigation;
using Refit;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class ComunicacaoAtoProcessualViewModel : ViewModelBase
    {
        private ObservableCollection<ComunicacaoAtoProcessual> _comunicacoes;
        private bool _noRecords;
        public ObservableCollection<ComunicacaoAtoProcessual> Comunicacoes
        {
            get => _comunicacoes;
            set
            {
                _comunicacoes = value;
                RaisePropertyChanged("Comunicacoes");
            }
        }
        public bool NoRecords
        {
            get => _noRecords;
            set
            {
                _noRecords = value;
                RaisePropertyChanged("NoRecords");
            }
        }
        /// <summary>
        /// A public field, not a property, so it raises no change notification. OnNavigatedTo is
        /// its only writer and DataBind its only reader, and it stays 0 when the IdProcesso
        /// parameter is missing.
        /// </summary>
        public long idProcesso;

        public ComunicacaoAtoProcessualViewModel(INavigationService navigationService) : base(navigationService, true)
        {
            TituloNavbar = "Comunicações de atos processuais";
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            parameters.TryGetValue<long>("IdProcesso", out idProcesso);
            base.OnNavigatedTo(parameters);
            // Called after the id is stored, so the request uses the id from this navigation.
            DataBind();
        }

        public async Task DataBind()
        {
            // Set on the calling thread before the task starts, and cleared only in the finally
            // block below.
            IsBusy = true;

            await Task.Run(async () =>
            {
                try
                {
                    ICollection<ComunicacaoAtoProcessual> comunicacoes;
                    try
                    {
                        // Any exception from the Refit request, including a failed HTTP status,
                        // lands in the catch below rather than escaping the task.
                        comunicacoes = await RestService.For<IComunicacaoAtoProcessual>(App.httpClient).GetComunicacaoAtoProcessual(idProcesso);
                    }
                    catch
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NoRecords = true;
                        });
                        // Returning from inside the try still runs the outer finally, so IsBusy is
                        // cleared on this path too.
                        return;
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A new collection replaces the old one, so items from an earlier load are
                        // not kept. After the loop, Count equals the number of items returned.
                        Comunicacoes = new ObservableCollection<ComunicacaoAtoProcessual>();
                        foreach (var item in comunicacoes)
                        {
                            Comunicacoes.Add(item);
                        }

                        // NoRecords follows this load, so an earlier empty or failed load does not
                        // keep it set.
                        NoRecords = Comunicacoes.Count == 0;
                    });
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

/*
 * Lists the sessions of one process and, for a tapped session, offers its agenda, deliberations
 * and minutes as PDF links in an action sheet. OnNavigatedTo reads "IdProcesso" and starts
 * DataBind when the id is positive. DataBind fetches the sessions on a worker thread and fills the
 * bound Sessoes on the main thread. ExecuteSessao builds one button for each link the session has,
 * and each button navigates to PdfViewerPage with that link and a fixed title.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BelriTia.ServiceApi.Interface;
using BelriTia.Helpers;
using Refit;
using Xamarin.Forms;
using Prism.Navigation;
using BelriTia.Model;
using Prism.Services;

namespace BelriTia.ViewModels
{
    public class ProcessoSessaoViewModel : ViewModelBase
    {
        private ObservableCollection<ProcessoSessao> _sessoes;
        private bool _noRecords;
        /// <summary>
        /// Set from "IdProcesso"; it stays 0 without that parameter, and then nothing is loaded.
        /// </summary>
        public long idProcesso;
        /// <summary>
        /// Shows the action sheet in ExecuteSessao.
        /// </summary>
        private IPageDialogService _dialogService;

        public ObservableCollection<ProcessoSessao> Sessoes
        {
            get { return _sessoes; }
            set
            {
                _sessoes = value;
                RaisePropertyChanged("Sessoes");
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


        public ProcessoSessaoViewModel(INavigationService navigationService, IPageDialogService dialogService)
           : base(navigationService, true)
        {
            _dialogService = dialogService;

            TituloNavbar = "Pautas e Atas";
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            parameters.TryGetValue<long>("IdProcesso", out idProcesso);

            base.OnNavigatedTo(parameters);

            if (idProcesso > 0)
            {
                DataBind();
            }
        }

        public async Task DataBind()
        {
            IsBusy = true;

            await Task.Run(async () =>
            {
                try
                {
                    try
                    {
                        // The call is awaited on the worker thread, so a failed request lands in
                        // the catch below and shows the empty state.
                        ICollection<ProcessoSessao> sessoes = await RestService.For<IProcessoSessao>(App.httpClient).GetProcessoSessao(idProcesso);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Each load replaces the collection instead of adding to it.
                            Sessoes = new ObservableCollection<ProcessoSessao>();

                            foreach (ProcessoSessao sessao in sessoes)
                            {
                                Sessoes.Add(sessao);
                            }

                            // An empty result shows the empty state.
                            if (Sessoes.Count == 0)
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
                    // Queued after either outcome, so IsBusy returns to false on failure too;
                    // unlike the documents view, success does not clear it earlier.
                    Device.BeginInvokeOnMainThread(() =>
                    {

                        IsBusy = false;
                    });

                }
            });




        }

        public async Task ExecuteSessao(object commandParameter)
        {
            ProcessoSessao item = (commandParameter as ProcessoSessao);


            // Each button exists only when its link is non-null; a missing link becomes a null
            // entry in the sheet's argument list.
            var actionButtonPauta = item.Pauta != null ? ActionSheetButton.CreateButton("PAUTA", async () =>
            {

                var navegarParams = new NavigationParameters();
                navegarParams.Add("url", item.Pauta);
                navegarParams.Add("titulo", "Pauta");

                await NavigationService.NavigateAsync("PdfViewerPage", navegarParams);
            }) : null;

            var actionButtonDeliberacoes = item.Deliberacoes != null ? ActionSheetButton.CreateButton("DELIBERAÇÕES", async () =>
            {

                var navegarParams = new NavigationParameters();
                navegarParams.Add("url", item.Deliberacoes);
                navegarParams.Add("titulo", "Deliberações");

                await NavigationService.NavigateAsync("PdfViewerPage", navegarParams);
            }) : null;

            var actionButtonAta = item.Ata != null ? ActionSheetButton.CreateButton("ATA DA SESSÃO", async () =>
            {

                var navegarParams = new NavigationParameters();
                navegarParams.Add("url", item.Ata);
                navegarParams.Add("titulo", "Ata da sessão");

                await NavigationService.NavigateAsync("PdfViewerPage", navegarParams);
            }) : null;

            // Cancel only closes the sheet; its action is empty.
            var actionButtonCancelar = ActionSheetButton.CreateCancelButton("Cancelar", () =>
            {
            });

            // With none of the three links there is nothing to offer, so no sheet is shown and the
            // tap does nothing.
            if ((actionButtonPauta != null) ||
                (actionButtonDeliberacoes != null) ||
                (actionButtonAta != null))
            {
                await _dialogService.DisplayActionSheetAsync(item.Descricao,
                    actionButtonPauta,
                    actionButtonDeliberacoes,
                    actionButtonAta,
                    actionButtonCancelar
                );
            }
        }

    }
}

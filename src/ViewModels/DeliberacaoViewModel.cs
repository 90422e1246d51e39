/*
 * Lists the deliberations of one process and opens the document of a chosen deliberation in the
 * PDF viewer page. OnNavigatedTo stores the process id in the idProcesso field and starts
 * DataBind. DataBind fetches the list through IDeliberacao on a worker thread and posts the
 * results and flags back to the main thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Navigation;
using Refit;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class DeliberacaoViewModel : ViewModelBase
    {
        private ObservableCollection<Deliberacao> _deliberacoes;
        public ObservableCollection<Deliberacao> Deliberacoes
        {
            get { return _deliberacoes; }
            set
            {
                this._deliberacoes = value;
                RaisePropertyChanged("Deliberacoes");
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

        public long idProcesso;
        public DeliberacaoViewModel(INavigationService navigationService)
            : base(navigationService, true)
        {
            TituloNavbar = "Deliberações";
            VoltarCommand = new Command(async () => { await ExecuteVoltar(); });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Navigation without parameters skips loading and leaves the list unset.
            if (parameters.Count > 0)
            {
                parameters.TryGetValue("IdProcesso", out idProcesso);
                // Not awaited; base.OnNavigatedTo runs while the request is in flight.
                DataBind();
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
                    var deliberacoes = await RestService.For<IDeliberacao>(App.httpClient).GetDeliberacoes(idProcesso);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A fresh collection is filled item by item, so an empty response leaves
                        // Count at 0 and shows NoRecords.
                        Deliberacoes = new ObservableCollection<Deliberacao>();
                        foreach (var item in deliberacoes)
                        {
                            Deliberacoes.Add(item);
                        }

                        if (Deliberacoes.Count == 0)
                        {
                            NoRecords = true;
                        }
                    });
                }
                catch
                {
                    // Any failure of the request shows only the empty state, with no message.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        NoRecords = true;
                    });
                }
                finally
                {
                    // Queued after success or failure alike, so IsBusy is cleared in both cases.
                    Device.BeginInvokeOnMainThread(() => IsBusy = false);
                }
            });

        }

        public async Task VisualizarDocumentoExecute(object obj)
        {
            var deliberacao = obj as Deliberacao;

            // A deliberation without a document URL does nothing; otherwise its URL, and its
            // Descricao as the title, are passed to PdfViewerPage.
            if (!string.IsNullOrEmpty(deliberacao.UrlDocumento))
            {
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("url", deliberacao.UrlDocumento);
                parameters.Add("titulo", deliberacao.Descricao);
                await NavigationService.NavigateAsync("PdfViewerPage", parameters);
            }
        }

    }
}

/*
 * Loads the documents of one process for display as a numbered list and opens a chosen document in
 * the PDF viewer. OnNavigatedTo reads the process id and the Acervo flag from the navigation
 * parameters, sets the title, and starts DataBind when the id is positive. DataBind calls one of
 * two REST endpoints on a worker thread, chosen by the flag. It hands the list back to the main
 * thread, where the bound Documentos, NoRecords and IsBusy are changed. VisualizarDocumentoExecute
 * passes a document's link and, if present, its title to PdfViewerPage.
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
using static BelriTia.Helpers.Constants;
using Prism.Services;

namespace BelriTia.ViewModels
{
    public class ProcessoDocumentosViewModel : ViewModelBase
    {
        private ObservableCollection<ProcessoDocumento> _documentos;
        private bool _noRecords;
        /// <summary>
        /// Filled from the "IdProcesso" parameter; it stays 0 when the parameter is absent, and
        /// then nothing is loaded.
        /// </summary>
        public long idProcesso;
        /// <summary>
        /// Selects the acervo endpoint and the "Acervo" title; it stays false when the parameter is
        /// missing.
        /// </summary>
        public bool acervo;

        public string documentoUrl;
        public string documentoTitulo;

        public ObservableCollection<ProcessoDocumento> Documentos
        {
            get { return _documentos; }
            set
            {
                _documentos = value;
                RaisePropertyChanged("Documentos");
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


        public ProcessoDocumentosViewModel(INavigationService navigationService)
           : base(navigationService, true)
        {
            TituloNavbar = "Documentos";
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            parameters.TryGetValue<long>("IdProcesso", out idProcesso);
            parameters.TryGetValue<bool>("Acervo", out acervo);

            if (acervo)
            {
                TituloNavbar = "Acervo";
            }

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
                        List<ProcessoDocumento> documentos = null;

                        var request = RestService.For<IProcessoDocumento>(App.httpClient);

                        // The flag read on navigation picks the endpoint; both return a list of
                        // the same item type.
                        if (acervo)
                        {
                            documentos = await request.GetProcessoDocumentosAcervo(idProcesso);
                        }
                        else
                        {
                            documentos = await request.GetProcessoDocumentos(idProcesso);
                        }

                        // Bound collections and flags are changed only on the main thread, so the
                        // results are queued there.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // A new collection replaces the old one, so a second load does not
                            // append to the first.
                            Documentos = new ObservableCollection<ProcessoDocumento>();

                            int linha = 1;
                            foreach (ProcessoDocumento documento in documentos)
                            {
                                // Numbers start at 1 and are padded to two digits: item 1 gets
                                // "01" and item 12 stays "12", while item 100 is "100" because
                                // PadLeft never truncates.
                                documento.LineNumber = linha++.ToString().PadLeft(2, '0');
                                Documentos.Add(documento);
                            }

                            if (Documentos.Count == 0)
                            {
                                NoRecords = true;
                            }

                            IsBusy = false;

                        });
                    }
                    catch
                    {
                        // A failed request shows the empty state instead of an error.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NoRecords = true;
                        });
                    }
                }
                finally
                {
                    // Runs after either branch, so the busy indicator is cleared even when the
                    // request fails.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });

                }
            });
        }

        public async Task VisualizarDocumentoExecute(object obj)
        {
            ProcessoDocumento documento = obj as ProcessoDocumento;

            // Nothing happens when the document has no link; the title is sent only when it is
            // present.
            if (documento.Documento != null)
            {
                var navegarParams = new NavigationParameters();
                navegarParams.Add("url", documento.Documento);

                if (documento.TituloDocumento != null)
                {
                    navegarParams.Add("titulo", documento.TituloDocumento);
                }

                await NavigationService.NavigateAsync("PdfViewerPage", navegarParams);
            }
        }
    }
}

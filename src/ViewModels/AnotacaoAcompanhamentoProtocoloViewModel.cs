/*
 * Starts or stops following one protocol, with an optional note when starting. The Acompanhando
 * flag picks the action, and when it is true the button turns dark red, reads "stop following" and
 * the note is hidden. Both actions call the protocol service on a background task. On success an
 * alert appears and the page navigates back with the new state in acompanhando. On failure only an
 * error alert is shown.
 */
using System;
using System.Threading.Tasks; 
using Prism.Navigation;
using Prism.Services;
using Refit;
using BelriTia.ServiceApi.Interface;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class AnotacaoAcompanhamentoProtocoloViewModel : ViewModelBase
    {
        private string _comentario;
        public string Comentario { get => _comentario; set => SetProperty(ref _comentario, value); }

        /// <summary>
        /// Identifies the protocol in both the save and remove calls.
        /// </summary>
        public long IdProtocolo { get; set; }

        private string _concluir = "Acompanhar";
        public string Concluir { get => _concluir; set => SetProperty(ref _concluir, value); }

        private Color _corConcluir = Color.Green;
        public Color CorConcluir { get => _corConcluir; set => SetProperty(ref _corConcluir, value); }

        private bool _acompanhando;
        /// <summary>
        /// Setting true restyles the button and hides the note; setting false changes none of
        /// those, and no change notification is raised for Acompanhando itself.
        /// </summary>
        public bool Acompanhando
        {
            get => _acompanhando;
            set
            {
                _acompanhando = value;

                if (_acompanhando)
                {
                    CorConcluir = Color.DarkRed;
                    Concluir = "Parar o acompanhamento";
                    AnotacaoVisible = false;
                }
            }
        }

        private bool _anotacaoVisible = true;
        public bool AnotacaoVisible { get => _anotacaoVisible; set => SetProperty(ref _anotacaoVisible, value); }

        private IPageDialogService dialogService;

        public Command AcompanhamentoCommand { get; set; }

        public AnotacaoAcompanhamentoProtocoloViewModel(INavigationService navigationService, IPageDialogService dialogService)
               : base(navigationService, true)
        {
            this.dialogService = dialogService;
            VoltarCommand = new Command(async () => await ExecuteVoltar());

            // Enabled only while IsNotBusy; ExecuteAcompanhamento routes the press.
            AcompanhamentoCommand = new Command(async () => await CommandBase(ExecuteAcompanhamento, AcompanhamentoCommand), () => IsNotBusy);
        }

        public async Task ExecuteAcompanhamento()
        {
            // An already-followed protocol is removed, and any other is saved.
            if (Acompanhando)
            {
                await ExecuteExcluirAcompanhamento();
            }
            else
            {
                await ExecuteSalvarAcompanhamento();
            }
        }

        public async Task ExecuteSalvarAcompanhamento()
        {
            IsBusy = true;
            await Task.Run(async () =>
            {
                try
                {
                    // The note goes to the service as entered, possibly null. The continuation
                    // fires for success, fault or cancellation alike, so the result comes from
                    // r.Status rather than from a thrown exception.
                    await Refit.RestService.For<IProtocolo>(App.httpClient).SalvarAcompanhamento(IdProtocolo, Comentario, true).ContinueWith((r) =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Any status other than RanToCompletion, such as Faulted or Canceled,
                            // shows the error alert.
                            if (r.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                            {
                                await dialogService.DisplayAlertAsync("Atenção", "A partir de agora será notificado quando houver uma movimentação.", "OK");

                                var navigationParams = new NavigationParameters();
                                // Tells the previous page that the protocol is now followed.
                                navigationParams.Add("acompanhando", true);

                                await NavigationService.GoBackAsync(navigationParams);
                            }
                            else
                            {
                                await dialogService.DisplayAlertAsync("Atenção", "Ocorreu um erro ao registrar o acompanhamento.", "OK");
                            }

                            // Cleared on the main thread once the alert and navigation are done.
                            IsBusy = false;
                        });
                    });


                }
                catch (Exception)
                {

                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        public async Task ExecuteExcluirAcompanhamento()
        {
            IsBusy = true;
            await Task.Run(async () =>
            {
                try
                {
                    // Removal passes only IdProtocolo and follows the same status check and
                    // alert-then-go-back path, sending acompanhando false.
                    await Refit.RestService.For<IProtocolo>(App.httpClient).ExcluirAcompanhamento(IdProtocolo).ContinueWith((r) =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (r.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                            {
                                await dialogService.DisplayAlertAsync("Atenção", "A partir de agora não será mais notificado quando houver uma movimentação.", "OK");

                                var navigationParams = new NavigationParameters();
                                navigationParams.Add("acompanhando", false);

                                await NavigationService.GoBackAsync(navigationParams);
                            }
                            else
                            {
                                await dialogService.DisplayAlertAsync("Atenção", "Ocorreu um erro ao remover o acompanhamento.", "OK");
                            }

                            IsBusy = false;
                        });
                    });
                }
                catch (Exception)
                {

                }
                finally
                {
                    IsBusy = false;
                }
            });
        }
    }
}

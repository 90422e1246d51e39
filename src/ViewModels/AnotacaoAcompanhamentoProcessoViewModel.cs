/*
 * Starts or stops following one process, with an optional note when starting. The Acompanhando
 * flag chooses the action, and when it is true the button is relabelled in dark red and the note
 * field is hidden. Either call goes to the process service on a background task. On success an
 * alert appears and the page goes back, passing acompanhando with the new state. On failure an
 * error alert appears and the user stays on the page.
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
    public class AnotacaoAcompanhamentoProcessoViewModel : ViewModelBase
    {
        private string _comentario;
        public string Comentario { get => _comentario; set => SetProperty(ref _comentario, value); }

        /// <summary>
        /// Sent to the service on both save and remove.
        /// </summary>
        public long IdProcesso { get; set; }

        private string _concluir = "Acompanhar";
        public string Concluir { get => _concluir; set => SetProperty(ref _concluir, value); }

        private Color _corConcluir = Color.Green;
        public Color CorConcluir { get => _corConcluir; set => SetProperty(ref _corConcluir, value); }

        private bool _acompanhando;
        /// <summary>
        /// Only true changes the look; setting false leaves the button text, color and note
        /// visibility as they were, and the setter raises no change notification for Acompanhando
        /// itself.
        /// </summary>
        public bool Acompanhando { get => _acompanhando; 
            set 
            { 
                _acompanhando = value;

                if(_acompanhando)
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

        public AnotacaoAcompanhamentoProcessoViewModel(INavigationService navigationService, IPageDialogService dialogService)
               : base(navigationService, true)
        {
            this.dialogService = dialogService;
            VoltarCommand = new Command(async () => await ExecuteVoltar());

            // Runs only while IsNotBusy; ExecuteAcompanhamento decides between save and remove.
            AcompanhamentoCommand = new Command(async () => await CommandBase(ExecuteAcompanhamento, AcompanhamentoCommand), () => IsNotBusy);
        }

        public async Task ExecuteAcompanhamento()
        {
            // When the process is already followed, the same button removes the follow instead of
            // saving.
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
                    // Comentario is sent as typed and may be null. ContinueWith runs whether the
                    // call succeeded, faulted or was cancelled, so the outcome is read from
                    // r.Status and not from an exception.
                    await Refit.RestService.For<IProcesso>(App.httpClient).SalvarAcompanhamento(IdProcesso, Comentario, true).ContinueWith((r) =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Only RanToCompletion counts as success; a faulted or cancelled
                            // request shows the error alert.
                            if (r.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                            {
                                await dialogService.DisplayAlertAsync("Atenção", "A partir de agora será notificado quando houver uma movimentação.", "OK");

                                var navigationParams = new NavigationParameters();
                                // The previous page receives the new following state through the
                                // "acompanhando" parameter.
                                navigationParams.Add("acompanhando", true);

                                await NavigationService.GoBackAsync(navigationParams);
                            }
                            else
                            {
                                await dialogService.DisplayAlertAsync("Atenção", "Ocorreu um erro ao registrar o acompanhamento.", "OK");
                            }

                            // Cleared on the main thread after the alert and any navigation have
                            // finished.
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
                    // Removal sends only IdProcesso; it uses the same status check and
                    // alert-then-go-back flow as saving, with acompanhando false.
                    await Refit.RestService.For<IProcesso>(App.httpClient).ExcluirAcompanhamento(IdProcesso).ContinueWith((r) =>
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

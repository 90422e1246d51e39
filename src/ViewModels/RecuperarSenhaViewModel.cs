/*
 * Drives the password-recovery form: it holds the CPF and e-mail, keeps the submit button's
 * enabled state in step with them, and sends the recovery request. OnNavigatedTo prefills both
 * fields from the "Login" and "Email" parameters, and each setter re-runs HabilitaBotao.
 * RecuperarSenhaExecute calls the user endpoint on a worker thread. On success it opens
 * RecuperarSenhaEnviada with a fixed message; otherwise it shows the error text in an alert.
 */
using System;
using System.Threading.Tasks;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Prism.Navigation;
using Prism.Services;
using Refit;
using System.Net;
using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class RecuperarSenhaViewModel : ViewModelBase
    {
        private string _cpf;
        public string Cpf
        {
            get { return _cpf; }
            set
            {
                // Every change re-checks the button state, including the prefill done in
                // OnNavigatedTo.
                SetProperty(ref _cpf, value);
                HabilitaBotao();
            }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                SetProperty(ref _email, value);
                HabilitaBotao();
            }
        }

        private bool _botaoHabilitado;
        public bool BotaoHabilitado
        {
            get
            {
                return _botaoHabilitado;
            }
            set
            {
                SetProperty(ref _botaoHabilitado, value);
            }
        }

        private IPageDialogService _pageDialogService;
        /// <summary>
        /// Wrapped in CommandBase and enabled only while IsNotBusy.
        /// </summary>
        public Command RecuperarSenhaCommand { get; set; }

        public RecuperarSenhaViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, showBackButton: true)
        {
            TituloNavbar = "Recuperar senha";
            _pageDialogService = pageDialogService;

            RecuperarSenhaCommand = new Command(async () => await CommandBase(async () => await RecuperarSenhaExecute(), RecuperarSenhaCommand), () => IsNotBusy);
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            string login = null;
            string email = null;

            parameters.TryGetValue<string>("Login", out login);
            parameters.TryGetValue<string>("Email", out email);


            // Assigning through the properties validates the prefilled values, so a valid pair
            // opens with the button enabled.
            Cpf = login;
            Email = email;

            base.OnNavigatedTo(parameters);
        }

        private async Task RecuperarSenhaExecute()
        {
            IsBusy = true;

            await Task.Run(async () =>
            {
                try
                {
                    await RestService
                        .For<IUsuario>(App.httpClient)
                        .RecuperarSenha(Cpf, Email)
                        .ContinueWith(r =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // Only a completed request counts as success; faulted and
                                // cancelled ones take the error path.
                                if (r.Status == TaskStatus.RanToCompletion)
                                {
                                    var navegarParams = new NavigationParameters();
                                    navegarParams.Add("Mensagem", "Sucesso!\r\n\r\nFoi enviado para o seu e-mail as instruções de como recuperar a sua senha.");
                                    await NavigationService.NavigateAsync("RecuperarSenhaEnviada", navegarParams);
                                }
                                else
                                {
                                    // The helper turns the exception into a message and a status
                                    // code; the two discarded outputs are not needed here.
                                    string message = ApiExceptionHelper.GetException(r.Exception, out HttpStatusCode statusCode, out _, out _);

                                    // A 500 response gets a generic text instead of the server's
                                    // message.
                                    if (statusCode == HttpStatusCode.InternalServerError)
                                    {
                                        message = "Ocorreu um erro ao tentar recuperar a senha. Tente novamente mais tarde.";
                                    }

                                    await _pageDialogService.DisplayAlertAsync("Atenção", message, "OK");
                                }
                            });
                        });
                }
                catch (Exception exception)
                {
                }
                finally
                {
                    // This is queued to the main thread once the continuation has been queued,
                    // which can be before the dialog or navigation there finishes.
                    Device.BeginInvokeOnMainThread(() => IsBusy = false);
                }
            });
        }

        private void HabilitaBotao()
        {
            // All five conditions must hold, and the null checks come first, so the validators
            // never see a null. For example, a valid CPF with an e-mail that Util.ValidarEmail
            // rejects leaves the button disabled.
            BotaoHabilitado = Cpf != null && Util.IsCpf(Cpf) && Email != null && Util.ValidarEmail(Email) && !IsBusy;
        }
    }
}

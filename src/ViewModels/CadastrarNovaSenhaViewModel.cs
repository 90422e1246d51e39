/*
 * Lets the user set a new password using a token that is supplied from outside, and submits both
 * to the user service. CadastrarExecute marks the view model busy and starts the request on a
 * background thread. Its continuation then moves back to the main thread to show the result: on
 * success it shows an alert and navigates back, and on failure it shows an error message.
 * HabilitaBotao recomputes whether the submit button is enabled, based on the password rule.
 */
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using BelriTia.ServiceApi.Interface;
using BelriTia.ViewModels;
using BelriTia.Model;
using Refit;
using BelriTia.ServiceApi;
using Prism.Services;
using BelriTia.Helpers;
using System.Net;
using BelriTia.Interfaces;

namespace BelriTia.ViewModels
{
    public class CadastrarNovaSenhaViewModel : ViewModelBase
    {
        private string _senha;
        private bool _botaoHabilitado;
        private bool _progressVisible;
        private float _progressValue;
        private IPageDialogService _pageDialogService;
        private Color _progressColor = Color.Red;

        /// <summary>
        /// Sent to the service together with Senha; nothing in this class assigns it.
        /// </summary>
        public string Token { get; set; }
        public string Senha
        {
            get => _senha;
            set
            {
                SetProperty(ref _senha, value);
            }
        }
        public bool BotaoHabilitado
        {
            get => _botaoHabilitado;
            set
            {
                SetProperty(ref _botaoHabilitado, value);
            }
        }
        public bool ProgressVisible
        {
            get => _progressVisible;
            set
            {
                SetProperty(ref _progressVisible, value);
            }
        }
        public float ProgressValue
        {
            get => _progressValue;
            set
            {
                SetProperty(ref _progressValue, value);
            }
        }
        public Color ProgressColor
        {
            get => _progressColor;
            set
            {
                SetProperty(ref _progressColor, value);
            }
        }
        public Command CadastrarCommand { get; set; }

        public CadastrarNovaSenhaViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, true)
        {
            _pageDialogService = pageDialogService;
            TituloNavbar = "Cadastrar nova senha";

            // The can-execute check reads IsNotBusy, so the command depends on IsBusy being reset
            // on every path below.
            CadastrarCommand = new Command(async () => await CommandBase(CadastrarExecute, CadastrarCommand), () => IsNotBusy);
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }

        private async Task CadastrarExecute()
        {
            IsBusy = true;

            // Task.Run moves the HTTP call off the UI thread, so every UI change afterwards is
            // marshalled back with Device.BeginInvokeOnMainThread.
            await Task.Run(async () =>
            {
                try
                {
                    // ContinueWith runs whether the request succeeds or fails. The awaited task
                    // completes as soon as the callback is queued on the main thread, so IsBusy is
                    // cleared inside that callback rather than after the await.
                    await RestService.For<IUsuario>(App.httpClient).CadastrarNovaSenha(Token, Senha).ContinueWith(r =>
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            if (r.Status == TaskStatus.RanToCompletion)
                            {
                                await _pageDialogService.DisplayAlertAsync("Atenção", "A senha foi alterada com sucesso.", "OK");
                                await NavigationService.GoBackAsync();
                            }
                            else
                            {
                                // The helper returns the message to display and reports the HTTP
                                // status through the out parameter.
                                string erro = ApiExceptionHelper.GetException(r.Exception, out HttpStatusCode status);

                                // A 500 response replaces whatever the helper extracted with a
                                // fixed, generic message.
                                if (status == HttpStatusCode.InternalServerError)
                                {
                                    erro = "Ocorreu um erro ao salvar a nova senha. Tente novamente mais tarde.";
                                }
                                await _pageDialogService.DisplayAlertAsync("Atenção", erro, "OK");
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // Runs even if the alert or navigation throws, because the catch above
                            // discards the exception; otherwise the command would stay disabled.
                            IsBusy = false;
                        }
                    }));
                }
                catch (Exception)
                {
                    // Reached only for exceptions raised before the continuation is attached, such
                    // as while creating the client or starting the request.
                    await _pageDialogService.DisplayAlertAsync("Atenção", "Ocorreu um erro ao salvar a nova senha. Tente novamente mais tarde.", "OK");
                    IsBusy = false;
                }
            });
        }
        /// <summary>
        /// The Senha setter does not call this, so it must be invoked whenever the password changes
        /// for BotaoHabilitado to stay current.
        /// </summary>
        public void HabilitaBotao()
        {
            BotaoHabilitado = SenhaValida();
        }

        public bool SenhaValida()
        {            
            return Util.ValidarSenha(Senha);
        }

    }
}

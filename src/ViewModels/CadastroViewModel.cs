/*
 * Backs a sign-up form that collects CPF, the mother's name (or a flag saying she is unknown), a
 * birth date as text, email, password and acceptance of the privacy policy. HabilitaBotao combines
 * the per-field validators into BotaoHabilitado, but only the PoliticaAceita setter calls it
 * automatically. CadastrarExecute builds a Usuario from the fields, with the CPF doubling as
 * login, and posts it from a background thread. The outcome is handled on the main thread: success
 * opens the confirmation page, a 500 response shows a generic alert, and an "existe" code lets the
 * user go back to log in or start password recovery. RecuperarSenhaExecute and the privacy-policy
 * command each navigate to another page, passing their values as navigation parameters.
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
    public class CadastroViewModel : ViewModelBase
	{
        private string _cpf;
        private string _nomeMae;
        private bool _maeDesconhecida;
        /// <summary>
        /// Starts true; no code in this class changes it.
        /// </summary>
        private bool _nomeMaeHabilitado = true;
        private string _nascimento;
        private DateTime? _dataMaxima;
        private string _email;
        private string _senha;
        private bool _botaoHabilitado;
        private bool _politicaAceita;

        private bool _progressVisible;
        private float _progressValue;
        private Color _progressColor = Color.Red;

        private IPageDialogService _pageDialogService;

        public string Cpf
        {
            get => _cpf;
            set
            {
                SetProperty(ref _cpf, value);
            }
        }
        public string NomeMae
        {
            get => _nomeMae;
            set
            {
                SetProperty(ref _nomeMae, value);
            }
        }
        public bool NomeMaeHabilitado
        {
            get => _nomeMaeHabilitado;
            set
            {
                SetProperty(ref _nomeMaeHabilitado, value);
            }
        }
        public bool MaeDesconhecida
        {
            get => _maeDesconhecida;
            set
            {
                SetProperty(ref _maeDesconhecida, value);
            }
        }
        public string Nascimento
        {
            get => _nascimento;
            set
            {
                SetProperty(ref _nascimento, value);
            }
        }
        public DateTime? DataMaxima
        {
            get => _dataMaxima;
            set
            {
                SetProperty(ref _dataMaxima, value);
            }
        }
        public string Email
        {
            get => _email;
            set
            {
                SetProperty(ref _email, value);
            }
        }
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
        public bool PoliticaAceita
        {
            get => _politicaAceita;
            set
            {
                SetProperty(ref _politicaAceita, value);
                // Accepting or rejecting the policy re-runs every validator, so the button
                // reflects the whole form at that moment. The other setters do not trigger this.
                HabilitaBotao();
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
        public Command RecuperarSenhaLinkCommand { get; set; }
        public Command PoliticaPrivacidadeCommand { get; set; }

        public CadastroViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, true)
        {
            _pageDialogService = pageDialogService;
            // Set to today's date at construction and not changed afterwards in this class.
            DataMaxima = DateTime.Today;
            TituloNavbar = "Cadastre-se";

            CadastrarCommand = new Command(async () => await CommandBase(CadastrarExecute, CadastrarCommand), () => IsNotBusy);
            RecuperarSenhaLinkCommand = new Command(async () => await CommandBase(RecuperarSenhaExecute, RecuperarSenhaLinkCommand), () => IsNotBusy);
            PoliticaPrivacidadeCommand = new Command(async () => await CommandBase(PoliticaPrivacidadeExecute, PoliticaPrivacidadeCommand), () => IsNotBusy);
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }

        private async Task PoliticaPrivacidadeExecute()
        {
            // The platform-specific service returns the location of the policy file, which
            // WebviewPage receives as "url" along with a fixed title.
            var politica = DependencyService.Get<IPoliticaPrivacidade>(DependencyFetchTarget.GlobalInstance);
            var url = politica.FilePath();

            var param = new NavigationParameters();
            param.Add("url", url);
            param.Add("titulo", "Política de Privacidade");
            await NavigationService.NavigateAsync("WebviewPage", param);
        }

        private async Task RecuperarSenhaExecute()
        {

            // Returns to the previous page with RecuperarSenha set to true plus the typed Cpf and
            // Email. The "existe" branch below reuses this method.
            var param = new NavigationParameters();
            param.Add("RecuperarSenha", true);
            param.Add("Cpf", Cpf);
            param.Add("Email", Email);
            await NavigationService.GoBackAsync(param);

        }

        private async Task CadastrarExecute()
        {
            IsBusy = true;

            await Task.Run(async () =>
            {
                try
                {
                    // Login is the CPF itself. Convert.ToDateTime parses Nascimento with the
                    // current culture and throws on unparsable text, which sends control to the
                    // outer catch.
                    var model = new Usuario
                    {
                        Cpf = Cpf,
                        Login = Cpf,
                        DataNascimento = Convert.ToDateTime(Nascimento),
                        Email = Email,
                        Senha = Senha,
                        NomeMae = NomeMae,
                        NomeMaeDesconhecido = MaeDesconhecida
                    };

                    // ContinueWith runs for success and failure alike, and the result is inspected
                    // on the main thread through r.Status.
                    await RestService.For<IUsuario>(App.httpClient).Registrar(model).ContinueWith(r =>
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (r.Status == TaskStatus.RanToCompletion)
                        {
                            var param = new NavigationParameters();
                            param.Add("Mensagem", "Cadastro realizado com sucesso!\r\n\r\nVerifique o seu e-mail cadastrado para confirmar a sua conta.");
                            await NavigationService.NavigateAsync("CadastroComSucesso", param);
                        }
                        else
                        {                  
                            // Besides the message and the status, the helper supplies a code
                            // string used to detect an already registered user; the fourth output
                            // is discarded.
                            string mensagemErro = ApiExceptionHelper.GetException(r.Exception, out HttpStatusCode status, out string codigo, out _);
                            if (status == HttpStatusCode.InternalServerError)
                            {
                                await _pageDialogService.DisplayAlertAsync("Atenção", "Ocorreu um erro ao tentar cadastrar. Tente novamente mais tarde.", "OK");
                            }
                            else if (codigo.ToLower() == "existe")
                            {
                                // The answer is matched against the two button labels. Choosing
                                // Cancelar, or any other value, leaves the user on this page.
                                string resposta = await _pageDialogService.DisplayActionSheetAsync(mensagemErro, "Cancelar", null, new string[] { "Fazer o logon", "Recuperar a senha" });
                                if (resposta == "Fazer o logon")
                                {
                                    var paramLogin = new NavigationParameters();
                                    // Unlike RecuperarSenhaExecute, this sends RecuperarSenha as
                                    // false and passes only the CPF, not the email.
                                    paramLogin.Add("RecuperarSenha", false);
                                    paramLogin.Add("Cpf", Cpf);
                                    await NavigationService.GoBackAsync(paramLogin);
                                }
                                else if (resposta == "Recuperar a senha")
                                {
                                    await RecuperarSenhaExecute();
                                }
                            }
                            else
                            {
                                await _pageDialogService.DisplayAlertAsync("Atenção", mensagemErro, "OK");
                            }

                        }

                        // Runs after every branch inside the callback, including after navigation,
                        // so the commands are re-enabled.
                        IsBusy = false;
                    })
                    );
                }
                catch (Exception e)
                {
                    // Executes on the Task.Run thread, so the alert, which shows the raw exception
                    // message (for example from a bad date), is marshalled to the main thread.
                    Device.BeginInvokeOnMainThread(async () => await _pageDialogService.DisplayAlertAsync("Atenção", e.Message, "OK"));
                }

            });
            
        }

        public void HabilitaBotao()
        {
            // All six checks must pass. For example, if every other field is valid but NomeMae is
            // "Maria" and MaeDesconhecida is false, NomeMaeValido fails and the button stays
            // disabled.
            BotaoHabilitado = SenhaValida() && CpfValido() && NomeMaeValido() && NascimentoValido() && EmailValido() && PoliticaAceita;
        }

        public bool SenhaValida()
        {
            return Util.ValidarSenha(Senha);
        }

        public bool CpfValido()
        {
            // The null check comes first so Util.IsCpf never receives null.
            return Cpf != null && Util.IsCpf(Cpf);
        }
        public bool NomeMaeValido()
        {
            // The trimmed name must split on spaces into at least two parts: "Maria Silva" passes,
            // "Maria" fails. MaeDesconhecida being true accepts any value, including null.
            return (NomeMae != null && NomeMae.Trim().Length > 0 && NomeMae.Trim().Split(' ').Length > 1) || MaeDesconhecida;
        }
        /// <summary>
        /// Any string Convert.ToDateTime accepts under the current culture is valid. A null string
        /// converts to DateTime.MinValue without throwing, so it is refused apart.
        /// </summary>
        public bool NascimentoValido()
        {
            try
            {
                Convert.ToDateTime(Nascimento);
                return Nascimento != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool EmailValido()
        {
            // A null email is rejected before Util.ValidarEmail is called.
            return (Email != null && Util.ValidarEmail(Email));
        }

        /// <summary>
        /// Pre-fills the CPF from the stored setting. A null setting leaves the current value
        /// untouched, and the assignment does not re-run HabilitaBotao.
        /// </summary>
        public void RecuperarUltimoCPF()
        {
            var valor = Settings.UltimoCPF;
            if (valor != null)
            {
                this.Cpf = valor;
            }
        }
    }
}

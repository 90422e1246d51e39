/*
 * Holds the login form and signs the user in, either from users stored in the local Realm database
 * or through the Refit IUsuario API on the shared App.httpClient. DataBind chooses the credentials
 * and tries the local store first when offline. It calls the API only when Settings.UsuarioLogado
 * is still empty. After a successful authentication it saves the token in Settings and as a Bearer
 * header, then GetUserData fetches the profile and writes it to Realm marked as logged in.
 * strLogin and strSenha carry the credentials of the last DataBind into GetUserData. The remaining
 * methods drive the button and invalid-CPF flags of the form.
 */
using Prism.Navigation;
using Prism.Services;
using Realms;
using Refit;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BelriTia.Helpers;
using BelriTia.ServiceApi.Interface;
using BelriTia.Views;
using Xamarin.Forms;
using DatabaseModel = BelriTia.DatabaseModel;

namespace BelriTia.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private string _login;
        public string Login
        {
            get => _login;
            set => SetProperty(ref _login, value);
        }

        private string _senha;
        public string Senha
        {
            get => _senha;
            set => SetProperty(ref _senha, value);
        }

        /// <summary>
        /// Set only by HabilitaBotao.
        /// </summary>
        private bool _botaoHabilitado = false;
        public bool BotaoHabilitado
        {
            get => _botaoHabilitado;
            set => SetProperty(ref _botaoHabilitado, value);
        }

        /// <summary>
        /// Set only by VerificaCpfInvalido.
        /// </summary>
        private bool _cpfInvalido = false;
        public bool CpfInvalido
        {
            get => _cpfInvalido;
            set => SetProperty(ref _cpfInvalido, value);
        }

        /// <summary>
        /// Received through navigation parameters and forwarded to the password-recovery page.
        /// </summary>
        private string email;
        /// <summary>
        /// Credentials of the last DataBind call on this instance, read later by GetUserData; when
        /// no DataBind ran first, strSenha is null and GetUserData keeps the stored password
        /// instead.
        /// </summary>
        private string strLogin;
        private string strSenha;

        public Command EntrarCommand { get; set; }
        public Command RecuperarSenhaCommand { get; set; }
        public Command CadastrarCommand { get; set; }
        private IPageDialogService DialogService { get; set; }

        public LoginViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, false)
        {
            LogoNavbarVisivel = true;
            DialogService = dialogService;

            // Entrar can run only while IsNotBusy. Recuperar can always run. Cadastrar skips
            // CommandBase and has no can-execute check.
            EntrarCommand = new Command(async () => await CommandBase(EntrarExecute, EntrarCommand), () => IsNotBusy);
            RecuperarSenhaCommand = new Command(async () => await CommandBase(RecuperarSenhaExecute, RecuperarSenhaCommand), () => true);
            CadastrarCommand = new Command(async () => await CadastrarExecute());
        }

        private async Task EntrarExecute()
        {
            await DataBind();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A key that is absent leaves its out value at the default (false or null), so Login
            // becomes null when other keys arrive without "Cpf".
            if (parameters.Count > 0)
            {
                parameters.TryGetValue("RecuperarSenha", out bool recuperarSenha);
                parameters.TryGetValue("Cpf", out string cpf);
                parameters.TryGetValue("Email", out email);

                Login = cpf;

                // Arriving with RecuperarSenha set goes straight on to the recovery page, carrying
                // the CPF and email just received.
                if (recuperarSenha)
                {
                    RecuperarSenhaExecute();
                }
            }
        }

        private async Task RecuperarSenhaExecute()
        {
            NavigationParameters parameters = new NavigationParameters();
            // The login is forwarded only when its trimmed text is exactly 14 characters long; 13
            // or 15 characters send no "Login" parameter.
            if (_login != null && _login.Trim().Length == 14)
            {
                parameters.Add("Login", _login.Trim());
            }
            if (!string.IsNullOrEmpty(email))
            {
                parameters.Add("Email", email.Trim());
            }
            // Opens the page modally and animated, through Prism so that it receives the
            // parameters.
            await NavigationService.NavigateAsync("RecuperarSenha", parameters, true, true);
        }

        private async Task CadastrarExecute()
        {
            // Pushed directly on the Xamarin.Forms navigation stack rather than through Prism, so
            // Cadastro gets no navigation parameters.
            await Application.Current.MainPage.Navigation.PushAsync(new Cadastro());
        }

        public void HabilitaBotao()
        {
            // An empty but non-null Senha still enables the button.
            BotaoHabilitado = CpfValido() && Senha != null;
        }

        public bool CpfValido()
        {
            return Login != null && Util.IsCpf(Login);
        }

        /// <summary>
        /// The error is cleared as soon as the CPF becomes valid. It is raised only at exactly 14
        /// characters, or on losing focus with any text. In every other case the flag keeps its
        /// previous value, so an earlier error stays shown while the user keeps typing.
        /// </summary>
        public void VerificaCpfInvalido(bool unfocused = false)
        {
            if (CpfValido())
            {
                CpfInvalido = false;
                return;
            }
            if (Login != null)
            {
                if (Login.Length == 14 || (unfocused && Login.Length > 0))
                {
                    CpfInvalido = true;
                }
            }
        }

        public async Task DataBind(string cpf = null, string senha = null)
        {
            // Non-empty arguments take precedence over the bound properties, so a caller can log
            // in with credentials that are not typed into the form.
            strLogin = !string.IsNullOrEmpty(cpf) ? cpf : Login;
            strSenha = !string.IsNullOrEmpty(senha) ? senha : Senha;

            //Tentativa de login enquanto está tentando conectar
            if (!Settings.IsConnected)
            {
                // Offline, a match in Realm sets Settings.UsuarioLogado, and the next branch then
                // uses it without any API call.
                LoadUserFromDatabase(strLogin, strSenha);
            }

            if (Settings.UsuarioLogado != null)
            {
                App.telaInicialViewModel.ShowSairButton = true;
                ConfiguraTela();
            }
            else
            {
                IsBusy = true;

                // The API call runs off the UI thread; its continuation returns to the main thread
                // for the Realm writes, the dialogs and the busy flag.
                await Task.Run(async () =>
                {
                    try
                    {
                        var api = RestService.For<IUsuario>(App.httpClient);

                        // ContinueWith runs for success and for failure alike. The awaited
                        // continuation only queues work on the main thread, so DataBind can return
                        // before GetUserData or the alert finishes.
                        await api.Login(new Model.Usuario() { Login = strLogin, Senha = strSenha }).ContinueWith((r) =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (r.Status == TaskStatus.RanToCompletion)
                                {
                                    var login = r.Result;
                                    if (login.Authenticated)
                                    {
                                        // When a different CPF logs in, every Notificacao object
                                        // is removed inside the write transaction, so
                                        // notifications belonging to the previous CPF are not
                                        // kept.
                                        using (var transaction = App.realmDB.BeginWrite())
                                        {
                                            if (Settings.UltimoCPF != strLogin)
                                            {
                                                App.realmDB.RemoveAll("Notificacao");
                                            }
                                            transaction.Commit();
                                        }

                                        // UltimoCPF must be set before GetUserData, which copies
                                        // it into UsuarioLogado.Login.
                                        Settings.UltimoCPF = strLogin;
                                        Settings.UserToken = login.AccessToken;
                                        // The header sits on the shared client, so every Refit
                                        // client later built on App.httpClient sends this token.
                                        App.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.UserToken);
                                        await GetUserData();
                                    }
                                }

                                // Handles a faulted or canceled call, or an answer that is not
                                // authenticated. A 500 status or the absence of an exception (an
                                // answer that simply refused the credentials) replaces the
                                // helper's message with a fixed text.
                                if (r.Status != TaskStatus.RanToCompletion || (r.Result != null && !r.Result.Authenticated))
                                {
                                    var erroMensagem = ApiExceptionHelper.GetException(r.Exception, out HttpStatusCode status, out _, out _);

                                    if (status == HttpStatusCode.InternalServerError || r.Exception == null)
                                    {
                                        erroMensagem = "Não foi possível autenticar com as credenciais fornecidas";
                                    }
                                    Settings.UserToken = null;
                                    App.httpClient.DefaultRequestHeaders.Authorization = null;
                                    await DialogService.DisplayAlertAsync("Atenção", erroMensagem, "OK");
                                }
                                // The catch below only covers exceptions raised before the
                                // continuation is scheduled.
                                IsBusy = false;
                            });
                        });
                    }
                    catch (Exception)
                    {
                        IsBusy = false;
                    }
                });
            }
        }

        /// <summary>
        /// All users are loaded into memory first, so that Util.ConfereSenha can run inside the
        /// predicate. A user matches by login plus password, by login plus the Logado flag, or,
        /// with authBiometria, by UltimoCPF. The conditions sit in one Where, so the first matching
        /// record in storage order wins, whichever condition it met. A user left Logado matches
        /// even with a null password.
        /// </summary>
        public void LoadUserFromDatabase(string login, string senha, bool authBiometria = false)
        {
            Settings.UsuarioLogado = App.realmDB.All<BelriTia.DatabaseModel.Usuario>().ToList().Where(x => (x.Login == login && Util.ConfereSenha(senha, x.Senha)) || (x.Login == login && x.Logado) || (x.Login == Settings.UltimoCPF && authBiometria)).FirstOrDefault().ToUsuarioViewModel();
            // The notification download is started without being awaited.
            _ = (ExecuteDownloadNotificacoes()).ConfigureAwait(true);
        }

        /// <summary>
        /// When a user is already set, the method only configures the screen and downloads
        /// notifications. Without a token it does nothing. Otherwise it fetches the profile from
        /// the API.
        /// </summary>
        public async Task GetUserData()
        {
            try
            {
                if (Settings.UsuarioLogado != null)
                {
                    App.telaInicialViewModel.ShowSairButton = true;
                    ConfiguraTela();
                    await ExecuteDownloadNotificacoes();
                    return;
                }
                else if (Settings.UserToken == null)
                {
                    return;
                }

                IsBusy = true;
                var api = RestService.For<IUsuario>(App.httpClient);
                await api.GetUser().ContinueWith((r) =>
                {
                    if (r.Status == TaskStatus.RanToCompletion)
                    {
                        // The push token is registered only after a successful fetch, and that
                        // call is not awaited.
                        api.RegistraToken(Settings.TokenNotificacao, (int)Settings.TipoDispositivo);
                    }
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (r.Status == TaskStatus.RanToCompletion)
                        {
                            try
                            {
                                App.telaInicialViewModel.ShowSairButton = true;
                                Settings.UsuarioLogado = r.Result;
                                // The Login returned by the server is replaced with the last CPF
                                // that logged in.
                                Settings.UsuarioLogado.Login = Settings.UltimoCPF;
                                if (!string.IsNullOrEmpty(strSenha))
                                {
                                    // A hash of the password typed at this login is stored, so a
                                    // later offline login can verify it through Util.ConfereSenha.
                                    Settings.UsuarioLogado.Senha = Util.HashSenha(strSenha);
                                }
                                else
                                {
                                    // A login by the stored token keeps the password kept at the last login.
                                    Settings.UsuarioLogado.Senha = App.realmDB.All<DatabaseModel.Usuario>().FirstOrDefault(x => x.Id == Settings.UsuarioLogado.Id)?.Senha;
                                }
                                using (var transaction = App.realmDB.BeginWrite())
                                {
                                    DatabaseModel.Usuario usuario = Settings.UsuarioLogado.ToUsuarioDatabaseModel();
                                    usuario.Logado = true;
                                    // Add with update set replaces any stored user that has the
                                    // same primary key. Logado set to true lets
                                    // LoadUserFromDatabase match this user without a password.
                                    App.realmDB.Add(usuario, true);
                                    transaction.Commit();
                                }
                            }
                            catch
                            {
                            }
                        }
                        // Runs after a failed fetch as well, so the screen is configured and
                        // notifications are requested in both cases.
                        ConfiguraTela();
                        await ExecuteDownloadNotificacoes();
                        IsBusy = false;
                    });
                });
            }
            catch (Exception)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Prefills the form with the last CPF that logged in, if there is one.
        /// </summary>
        public void RecuperarUltimoCPF()
        {
            var ultimoCPF = Settings.UltimoCPF;

            if (ultimoCPF != null)
            {
                Login = ultimoCPF;
            }
        }

    }
}

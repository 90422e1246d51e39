/*
 * Starts the app under Prism. It builds the shared API client and the Realm instance, shows the
 * tab page inside a navigation stack and then starts the automatic login. Pages and view models
 * read the state straight from static fields, including the HTTP client, whose handler copies the
 * stored token into Refit's bare Bearer headers. TotalNotificacoes broadcasts each change through
 * MessagingCenter, and RegisterTypes lists the pages Prism may navigate to by name.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Prism.DryIoc;
using Prism.Ioc;
using Realms;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using BelriTia.Helpers;
using BelriTia.ServiceApi;
using BelriTia.ViewModels;
using BelriTia.Views;
using Xamarin.Forms;

namespace BelriTia
{
    public partial class App : PrismApplication
    {
        public static Realm realmDB;
        public static HttpClient httpClient;
        public static string appVersion = typeof(App).Assembly.GetName().Version.ToString(3);
        public static Thickness safeAreaInsets;
        public static bool NotificacaoPageSubscribed;
        public static TelaInicialViewModel telaInicialViewModel;
        public static MenuLateralViewModel menuLateralViewModel;
        public static LoginViewModel loginViewModel;

        private static int _totalNotificacoes;

        /// <summary>
        /// Unread notifications; every change is sent as "UpdateTotalNotificacoes" for the tab badge.
        /// </summary>
        public static int TotalNotificacoes
        {
            get => _totalNotificacoes;
            set
            {
                // The message is sent on every set, even when the value is unchanged, so assigning
                // the same count still refreshes the badge.
                _totalNotificacoes = value;
                MessagingCenter.Send(new Mensagem { TotalNotificacoes = value }, "UpdateTotalNotificacoes");
            }
        }

        protected override void OnInitialized()
        {
            InitializeComponent();
            // The client and the Realm instance are created before the tab page exists, so
            // AutoLogin below and anything the pages start find both fields already set.
            InitHttpClient();
            realmDB = Realm.GetInstance();

            var abas = new MainTabbedPage();
            // The tabs are the root of a NavigationPage, so later pages are pushed above them.
            MainPage = new NavigationPage(abas);
            (abas.BindingContext as MainTabbedViewModel).AutoLogin();
        }

        /// <summary>
        /// Client of the API at Endpoints.BaseUrl, with the stored token's header when there is one.
        /// Every Refit method declares a bare "Authorization: Bearer" header, which hides
        /// DefaultRequestHeaders.Authorization; the handler fills it with that header's token.
        /// </summary>
        public static void InitHttpClient()
        {
            // Each call builds a new client, so a new Endpoints.BaseUrl takes effect only after
            // this is called again. new Uri throws when BaseUrl is not an absolute address.
            httpClient = new HttpClient(new AutorizacaoHandler { InnerHandler = new HttpClientHandler() })
            {
                BaseAddress = new Uri(Endpoints.BaseUrl)
            };
            // With no stored token the default header stays unset, and the handler then leaves
            // requests untouched.
            if (Settings.UserToken != null)
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.UserToken);
        }

        private class AutorizacaoHandler : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The token is read from the current static client when the request is sent, not
                // when it is built, so a token set in between is still used.
                var token = httpClient?.DefaultRequestHeaders.Authorization?.Parameter;
                // Only a Bearer header with an empty parameter is filled. A Refit call with
                // "Authorization: Bearer" and stored token abc goes out as "Bearer abc". A header
                // that already carries a token, another scheme, or no stored token leaves the
                // request as it was.
                if (request.Headers.Authorization?.Scheme == "Bearer" && string.IsNullOrEmpty(request.Headers.Authorization.Parameter) && token != null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
                return base.SendAsync(request, cancellationToken);
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One shared popup navigator is registered, so every resolve gets
            // PopupNavigation.Instance.
            containerRegistry.RegisterInstance<IPopupNavigation>(PopupNavigation.Instance);

            // A page must be registered here for Prism to navigate to it by its type name, and
            // pages not listed cannot be reached that way.
            containerRegistry.RegisterForNavigation<AcompanhamentosPage>();
            containerRegistry.RegisterForNavigation<AlterarSenhaPage>();
            containerRegistry.RegisterForNavigation<AutenticidadeDocumentoPage>();
            containerRegistry.RegisterForNavigation<CadastroComSucesso>();
            containerRegistry.RegisterForNavigation<ComunicacaoAtoProcessualPage>();
            containerRegistry.RegisterForNavigation<CursoPage>();
            containerRegistry.RegisterForNavigation<DeliberacaoPage>();
            containerRegistry.RegisterForNavigation<DetalhesNoticiaPage>();
            containerRegistry.RegisterForNavigation<DetalhesProcesso>();
            containerRegistry.RegisterForNavigation<DetalhesProtocolo>();
            containerRegistry.RegisterForNavigation<ErroPage>();
            containerRegistry.RegisterForNavigation<IdentidadeFuncionalPage>();
            containerRegistry.RegisterForNavigation<ItemPersonalizacaoPage>();
            containerRegistry.RegisterForNavigation<MovimentacaoPage>();
            containerRegistry.RegisterForNavigation<Notificacao>();
            containerRegistry.RegisterForNavigation<NotificacaoDiarioPage>();
            containerRegistry.RegisterForNavigation<PdfViewerPage>();
            containerRegistry.RegisterForNavigation<PerfilPage>();
            containerRegistry.RegisterForNavigation<ProcessoDocumentosPage>();
            containerRegistry.RegisterForNavigation<ProcessoSessaoPage>();
            containerRegistry.RegisterForNavigation<RecuperarSenha>();
            containerRegistry.RegisterForNavigation<RecuperarSenhaEnviada>();
            containerRegistry.RegisterForNavigation<ResultadoConsultaProcessoPage>();
            containerRegistry.RegisterForNavigation<SessaoAoVivoPage>();
            containerRegistry.RegisterForNavigation<WebviewPage>();
        }
    }
}

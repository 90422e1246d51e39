/*
 * Builds the side-menu entries and the user header, and opens pages from those entries. The
 * constructor fills the menu and then opens any deep-link target stored in Settings.Path, clearing
 * it afterwards. Ten quick taps on the version label add a hidden settings entry once per
 * instance. AbrirCentralNotificacoes opens the notifications page for notification ids stored in
 * Settings.AndroidIntentKeys. Every page opens through AbrirPage, which creates the page by
 * reflection from the target type and arguments, except the document-authenticity page, which
 * first needs camera permission.
 */
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelriTia.Helpers;
using BelriTia.Interfaces;
using BelriTia.Model;
using BelriTia.Views;
using Notificacao = BelriTia.Views.Notificacao;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class MenuLateralViewModel : ViewModelBase
    {
        /// <summary>
        /// The setter raises no change notification; ConfigMenu assigns the collection during
        /// construction, and later additions go into the same instance.
        /// </summary>
        private ObservableCollection<MenuLateral> _menuLateral;
        public ObservableCollection<MenuLateral> MenuLateral
        {
            get => _menuLateral;
            set => _menuLateral = value;
        }
        /// <summary>
        /// Holds the placeholder image name until another image is set.
        /// </summary>
        private ImageSource _userImage = "ic_perfil_placeholder";
        public ImageSource UserImage
        {
            get => _userImage;
            set => SetProperty(ref _userImage, value);
        }
        private string _userNomeCompleto;
        public string UserNomeCompleto
        {
            get => _userNomeCompleto;
            set => SetProperty(ref _userNomeCompleto, value);
        }
        private string _userNome;
        public string UserNome
        {
            get => _userNome;
            set => SetProperty(ref _userNome, value);
        }
        private string _userCpf;
        public string UserCpf
        {
            get => _userCpf;
            set => SetProperty(ref _userCpf, value);
        }
        private string _userEmail;
        public string UserEmail
        {
            get => _userEmail;
            set => SetProperty(ref _userEmail, value);
        }
        private bool _userVisible;
        public bool UserVisible
        {
            get => _userVisible;
            set => SetProperty(ref _userVisible, value);
        }
        private bool _userNotVisible;
        public bool UserNotVisible
        {
            get => _userNotVisible;
            set => SetProperty(ref _userNotVisible, value);
        }
        /// <summary>
        /// Prefixes "v" to App.appVersion.
        /// </summary>
        public string AppVersion => $"v{App.appVersion}";

        public ICommand TapChangeApiUrlCommand { get; private set; }
        public Command TapPerfilPageCommand { get; set; }

        //Configurações ocultas
        int numberOfTaps = 0;
        int tapsRequired = 10;
        DateTime? lastTap = null;
        bool configuracaoAtivo = false;
        IPageDialogService _pageDialogService;
        IPopupNavigation popupNavigation;

        public MenuLateralViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IPopupNavigation popupNavigation) : base(navigationService, true)
        {
            this.popupNavigation = popupNavigation;
            _pageDialogService = pageDialogService;
            TapChangeApiUrlCommand = new Command(() =>
            {
                ChangeApiUrlExecute();
            });
            TapPerfilPageCommand = new Command(() =>
            {
                ExecutePerfil();
            });
            ConfigMenu();

            // Only the path "AlterarSenha" maps to a page. Any other path is ignored but still
            // cleared. The query string is split on '&' and passed as constructor arguments, so
            // "a=1&b=2" becomes ["a=1", "b=2"]. The page is queued on the main thread, so it opens
            // after the constructor returns.
            if (Settings.Path != null)
            {
                Type tipoPagina = null;
                if (Settings.Path == "AlterarSenha")
                {
                    tipoPagina = typeof(CadastrarNovaSenhaPage);
                }
                if (tipoPagina != null)
                {
                    string[] queryParams = null;
                    if (Settings.QueryString != null)
                    {
                        queryParams = Settings.QueryString.Split('&');
                    }
                    Device.BeginInvokeOnMainThread(() => AbrirPage(queryParams, tipoPagina, false));
                }
                //Limpar dados
                Settings.Path = null;
                Settings.QueryString = null;
            }
        }

        /// <summary>
        /// Collects every "tipo_notificacao" intent value as a long. If there are any, it opens the
        /// notifications page with them, clears the intent keys and cancels each push through the
        /// platform IPushCancel. A value that Convert.ToInt64 cannot parse throws before the push,
        /// and the catch then leaves the keys in place.
        /// </summary>
        public void AbrirCentralNotificacoes()
        {
            try
            {
                var notificacoes = Settings.AndroidIntentKeys.Where(x => x.Key == "tipo_notificacao").Select(x => Convert.ToInt64(x.Value)).ToList();
                if (notificacoes.Count > 0)
                {
                    Application.Current.MainPage.Navigation.PushAsync(new Notificacao(notificacoes));
                    Settings.AndroidIntentKeys.Clear();
                    foreach (var notificacao in notificacoes)
                    {
                        DependencyService.Get<IPushCancel>().CancelPush(notificacao);
                    }
                }
            }
            catch
            {

            }
        }

        private void ChangeApiUrlExecute()
        {
            if (configuracaoAtivo)
            {
                return;
            }
            // The first tap, or a tap within 1000 ms of the previous one, is counted. A slower tap
            // resets the count and is not counted itself. For example, ten taps 500 ms apart add
            // the entry on the tenth tap, while a 1.5 s pause before the sixth tap resets the
            // count and the sequence restarts at the following tap.
            if (!lastTap.HasValue || (DateTime.Now - lastTap)?.TotalMilliseconds <= 1000)
            {
                lastTap = DateTime.Now;
                numberOfTaps++;

                if (numberOfTaps >= tapsRequired)
                {
                    numberOfTaps = 0;
                    lastTap = null;

                    configuracaoAtivo = true;
                    // The entry is appended at the end of the menu, after "Sobre".
                    MenuLateral.Add(new MenuLateral()
                    {
                        Nome = "Configurações",
                        Tab = "TAB_HOME",
                        Icone = "\uF013",
                        TargetType = typeof(ConfiguracaoDsnvPage),
                        Cor = Color.DarkRed
                    });
                }
            }
            else
            {
                numberOfTaps = 0;
                lastTap = null;
            }
        }

        private void ExecutePerfil()
        {
            AbrirPage(null, typeof(PerfilPage), false);
        }

        /// <summary>
        /// Builds the menu in a fixed order. ServidorVELRELIN decides the calendar entry: when
        /// true, it is "Calendários" opening SelecaoCalendarioPage as a popup; when false, it is
        /// "Calendário de obrigações" pushing EventoCalendarioPage. In both cases
        /// "CalendarioObrigacoes" is the constructor argument. "Perfil" appears only if a user is
        /// logged in when this runs. Tab is not read by AbrirPage.
        /// </summary>
        private void ConfigMenu()
        {
            MenuLateral = new ObservableCollection<MenuLateral>();

            MenuLateral.Add(new MenuLateral()
            {
                Nome = "Painel de Controle",
                Tab = "TAB_HOME",
                Icone = "ic_painel_de_controle",
                TargetType = typeof(CidadesWebviewPage),
                Cor = Color.FromHex("#112B54")
            });

            MenuLateral.Add(new MenuLateral()
            {
                Nome = "Escola de Contas",
                Tab = "TAB_HOME",
                Icone = "ic_ecp",
                TargetType = typeof(CursoCategoriaPage),
                Cor = Color.FromHex("#112B54")
            });

            MenuLateral.Add(new MenuLateral()
            {
                Nome = "Ouvidoria - Conta pra gente",
                Tab = "TAB_HOME",
                Icone = "ic_conta_pra_gente",
                TargetType = typeof(OuvidoriaWebviewPage),
                Cor = Color.FromHex("#112B54")
            });

            MenuLateral.Add(new MenuLateral()
            {
                Nome = "Notícias",
                Tab = "TAB_HOME",
                Icone = "ic_noticias",
                TargetType = typeof(NoticiaPage),
                Cor = Color.FromHex("#112B54")
            });

            MenuLateral.Add(new MenuLateral()
            {
                Nome = "Processos e protocolos",
                Tab = "TAB_HOME",
                Icone = "ic_consultas",
                TargetType = typeof(ConsultaPage),
                Cor = Color.FromHex("#112B54")
            });

            MenuLateral.Add(new MenuLateral()
            {
                Nome = "Sessões",
                Tab = "TAB_HOME",
                Icone = "ic_sessoes",
                TargetType = typeof(SessoesPage),
                Cor = Color.FromHex("#112B54")
            });

            MenuLateral.Add(new MenuLateral()
            {
                Nome = Settings.ServidorVELRELIN ? "Calendários" : "Calendário de obrigações",
                Tab = "TAB_HOME",
                Icone = "ic_calendario",
                TargetType = Settings.ServidorVELRELIN ? typeof(SelecaoCalendarioPage) : typeof(EventoCalendarioPage),
                Args = new[] { "CalendarioObrigacoes" },
                Cor = Color.FromHex("#112B54"),
                PopUp = Settings.ServidorVELRELIN
            });

            MenuLateral.Add(new MenuLateral()
            {
                Nome = "Autenticidade de documentos",
                Tab = "TAB_HOME",
                Icone = "ic_qrcoder",
                TargetType = typeof(AutenticidadeDocumentoPage),
                Cor = Color.FromHex("#112B54")
            });

            MenuLateral.Add(new MenuLateral()
            {
                Nome = "Diário Oficial de Contas",
                Tab = "TAB_HOME",
                Icone = "ic_diario",
                TargetType = typeof(WebviewPage),
                Args = Settings.UrlDiarioOficialContas,
                Cor = Color.FromHex("#112B54")
            });

            MenuLateral.Add(new MenuLateral()
            {
                Nome = "Contato",
                Tab = "TAB_MENU",
                Icone = "ic_contato",
                TargetType = typeof(ContatoPage),
                Cor = Color.FromHex("#112B54")
            });

            if (Settings.UsuarioLogado != null)
            {
                MenuLateral.Add(new MenuLateral()
                {
                    Nome = "Perfil",
                    Tab = "TAB_MENU",
                    Icone = "ic_perfil",
                    TargetType = typeof(PerfilPage),
                    Cor = Color.FromHex("#112B54")
                });
            }

            MenuLateral.Add(new MenuLateral()
            {
                Nome = "Sobre",
                Tab = "TAB_MENU",
                Icone = "ic_sobreapp",
                TargetType = typeof(SobrePage),
                Cor = Color.FromHex("#112B54")
            });
        }

        public void SelecionarItem(MenuLateral item)
        {
            AbrirPage(item.Args, item.TargetType, item.PopUp);
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it. Document authenticity first
        /// asks for camera permission through Permissao, then navigates by name with Prism; args
        /// are ignored there, and refusal or failure does nothing. Every other type is built with
        /// Activator.CreateInstance. The string array becomes the constructor arguments, so
        /// ["CalendarioObrigacoes"] selects a constructor with one string, while null selects the
        /// parameterless constructor.
        /// </summary>
        public async void AbrirPage(string[] args, Type targetType, bool popup)
        {
            if (targetType == typeof(AutenticidadeDocumentoPage))
            {
                try
                {
                    await Permissao(_pageDialogService, new[] { Permission.Camera, }).ContinueWith((r) =>
                    {
                        if (r.Status == TaskStatus.RanToCompletion)
                        {
                            if (r.Result)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await (NavigationService.NavigateAsync("AutenticidadeDocumentoPage"));
                                });
                            }
                        }
                    });
                }
                catch
                {

                }
            }
            else
            {
                if (popup)
                {
                    // A popup type must derive from PopupPage for this cast; it is pushed animated
                    // through the Rg popup navigation.
                    await popupNavigation.PushAsync((PopupPage)Activator.CreateInstance(targetType, args), true);

                }
                else
                {
                    // Other pages are pushed onto the current MainPage navigation stack.
                    await Application.Current.MainPage.Navigation.PushAsync((Page)Activator.CreateInstance(targetType, args));
                }
            }
        }
    }
}

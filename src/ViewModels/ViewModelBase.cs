/*
 * Base view model for the app's screens: it exposes bindable navbar and busy state, and wraps
 * command bodies in a busy guard that toggles IsBusy. It also holds app-wide flows that work
 * against the shared Realm database, App.httpClient and the permission plugin: logout,
 * notification download and permission checks. Commands created here and in subclasses go through
 * CommandBase, which raises ChangeCanExecute on the running command so its button follows
 * IsNotBusy. Logout clears the stored session, rebuilds the tab layout through ConfiguraTela and
 * only then calls the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Plugin.Badge.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Refit;
using BelriTia.DatabaseModel;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ServiceApi;
using BelriTia.ServiceApi.Interface;
using BelriTia.Views;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class ViewModelBase : BindableBase, INavigationAware, INavigatedAware, IDestructible
    {
        /// <summary>
        /// Badge text for the notification tab; ConfiguraTela sets it to the total count, or to an
        /// empty string when there is none.
        /// </summary>
        private string _countNotificacoes;

        public Command VoltarCommand { get; set; }
        public Command ExternalLinkCommand { get; set; }


        public Command SairCommand { get; set; }

        public Command PerfilCommand { get; set; }

        protected INavigationService NavigationService { get; private set; }

        public string CountNotificacoes
        {
            get => _countNotificacoes;
            set => SetProperty(ref this._countNotificacoes, value);
        }

        private bool _showBackButton = true;

        public bool ShowBackButton
        {
            get => _showBackButton;
            set => SetProperty(ref _showBackButton, value);
        }

        private bool _showSairButton;
        public bool ShowSairButton
        {
            get => _showSairButton;
            set => SetProperty(ref this._showSairButton, value);
        }

        private bool _showExternalLinkButton;
        public bool ShowExternalLinkButton
        {
            get => _showExternalLinkButton;
            set => SetProperty(ref this._showExternalLinkButton, value);
        }

        private bool _logoNavbarVisivel;
        public bool LogoNavbarVisivel
        {
            get => _logoNavbarVisivel;
            set => SetProperty(ref this._logoNavbarVisivel, value);
        }

        private bool _tituloNavbarVisivel;
        public bool TituloNavbarVisivel
        {
            // Visibility is computed from TituloNavbar rather than read from the backing field, so
            // a null or empty title hides it and any other text shows it; the setter only feeds
            // change notification.
            get { return !string.IsNullOrEmpty(this.TituloNavbar); }
            set => SetProperty(ref this._tituloNavbarVisivel, value);
        }

        private string _tituloNavbar;
        public string TituloNavbar
        {
            // Reading the title also assigns TituloNavbarVisivel through SetProperty, which raises
            // its notification when the stored flag changes, keeping a visibility binding in step
            // with the title.
            get { TituloNavbarVisivel = !string.IsNullOrEmpty(this._tituloNavbar); return _tituloNavbar; }
            set { 
                SetProperty(ref this._tituloNavbar, value);
            }
        }

        private Thickness _pagePadding = new Thickness(15, 10, 15, 10);
        public Thickness PagePadding
        {
            get => _pagePadding;
            set => SetProperty(ref this._pagePadding, value);
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }


        private bool _IsBusy;

        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                SetProperty(ref _IsBusy, value);
                // IsNotBusy has no field of its own, so its notification is raised by hand here;
                // ShowBackButton is re-announced on every busy change so views bound to it re-read
                // it.
                RaisePropertyChanged("IsNotBusy");
                RaisePropertyChanged("ShowBackButton");
            }
        }

        public bool IsNotBusy
        {
            get { return !_IsBusy; }
        }

        public ViewModelBase(INavigationService navigationService, bool showBackButton = true)
        {
            this.ShowBackButton = showBackButton;
            this.NavigationService = navigationService;

            // Both commands run through CommandBase and report themselves disabled while IsBusy is
            // true; CommandBase raises ChangeCanExecute so the bound button re-reads that.
            PerfilCommand = new Command(async () =>
            {
                await CommandBase(async () =>
                {
                    await ExecutePerfil();
                }, PerfilCommand);

            },
             () => { return IsNotBusy; });


            SairCommand = new Command(async () =>
            {
                await CommandBase(async () =>
                {
                    await ExecuteSair();
                }, SairCommand);

            }, () => { return IsNotBusy; });
        }

        private async Task ExecutePerfil()
        {
            await NavigationService.NavigateAsync("PerfilPage");
        }


        public async Task ExecuteDownloadNotificacoes()
        {
            // Fetches notifications newer than the latest one stored and adds only unseen ones to
            // Realm. Exceptions before the request completes are swallowed, and a faulted or
            // cancelled request is ignored in the continuation, so callers never see a failure.
            try
            {
                var ultimaNotificacao = App.realmDB.All<Model.Notificacao>().OrderBy(x => x.DataCriacao).ToList();

                DateTime? ultimaData = null;
                if (ultimaNotificacao.Count > 0)
                {
                    // The newest creation date, converted to local time, is the lower bound sent
                    // to the server; with an empty store ultimaData stays null.
                    var notificacao = ultimaNotificacao.OrderByDescending(x => x.DataCriacao).FirstOrDefault();
                    ultimaData = notificacao?.DataCriacao.LocalDateTime;
                }

                await RestService.For<INotificacao>(App.httpClient)
                    .GetNotificacoes(ultimaData)
                    .ContinueWith((r) =>
                    {
                        // The continuation can run off the UI thread, so the database write and
                        // the message are posted to the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (r.Status == TaskStatus.RanToCompletion)
                            {
                                using (var realmTransaction = App.realmDB.BeginWrite())
                                {
                                    bool notificacaoAdicionada = false;

                                    foreach (var item in r.Result)
                                    {
                                        try
                                        {
                                            // Each item is checked by Id; an Id already stored is
                                            // skipped, and an exception on one item skips only
                                            // that item, so the rest of the batch is still
                                            // written.
                                            if (!App.realmDB.All<Model.Notificacao>().Any(x => x.Id == item.Id))
                                            {
                                                notificacaoAdicionada = true;
                                                // New items are flagged for sync and added with
                                                // update false, since the Id check above has already
                                                // ruled out an existing record.
                                                item.Sincronizar = true;
                                                App.realmDB.Add(item, false);
                                            }
                                        }
                                        catch { }
                                    }

                                    // The refresh message goes out at most once per batch, and
                                    // only when at least one new notification was added.
                                    if (notificacaoAdicionada)
                                    {
                                        try
                                        {
                                            //envia mensagem para que a tela de centrais de notificações atualize a lista de notificacoes
                                            MessagingCenter.Send(new Mensagem(), "UpdateCentralNotificacoes");
                                        }
                                        catch { }
                                    }

                                    realmTransaction.Commit();
                                }
                            }
                        });
                    });
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Retorna True caso o usuário tenha feito o logout.
        /// </summary>
        public virtual async Task<bool> ExecuteSair()
        {
            // Answering No leaves everything untouched and returns false. On Yes the steps run in
            // a fixed order: the stored user is saved with Logado false, the token and user
            // settings are cleared, the notification total and exit button are reset, and the tabs
            // are rebuilt before the server is told.
            bool logout = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Atenção", "Deseja encerrar a sessão?", "Sim", "Não");

            if (logout)
            {
                IsBusy = true;

                using (var transaction = App.realmDB.BeginWrite())
                {
                    // ToUsuarioDatabaseModel reads the still-set logged-in user, so this write
                    // must come before UsuarioLogado is cleared below; update true overwrites the
                    // record with the same primary key instead of adding another.
                    var usuario = Helpers.Settings.UsuarioLogado.ToUsuarioDatabaseModel();
                    usuario.Logado = false;
                    App.realmDB.Add(usuario, true);
                    transaction.Commit();
                }


                Helpers.Settings.UserToken = null;
                Helpers.Settings.UsuarioLogado = null;
                App.TotalNotificacoes = 0;
                App.telaInicialViewModel.ShowSairButton = false;
                await Application.Current.MainPage.DisplayAlert("Atenção", "A sessão foi encerrada com sucesso", "OK");


                //força configurar a tela para login
                ConfiguraTela();

                // ConfiguraTela is async void and not awaited, so the tab rebuild may still be
                // pending here. Logout is sent while App.httpClient still carries its
                // Authorization header; the continuation clears it whether the call succeeded or
                // failed, and exceptions are swallowed so the local logout stands.
                await Task.Run(async () =>
                {
                    try
                    {
                        await RestService.For<IUsuario>(App.httpClient)
                            .Logout()
                            .ContinueWith((r) =>
                            {
                                App.httpClient.DefaultRequestHeaders.Authorization = null;
                            });
                    }
                    catch { }
                });

                // When SairCommand is the caller, CommandBase also resets IsBusy in its finally
                // block.
                IsBusy = false;
            }

            return logout;
        }

        public virtual async Task ExecuteVoltar()
        {
            await this.NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Runs a command body with a busy guard: a second call while IsBusy is true returns at
        /// once and leaves the running one busy. ChangeCanExecute is raised on entry and in finally
        /// so bound buttons follow IsBusy. ApiException is shown in an alert with the server's
        /// message; any other exception is shown in an alert.
        /// </summary>
        public async Task CommandBase(Func<Task> func, Command command)
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                command.ChangeCanExecute();
                await func();
            }
            catch (ApiException e)
            {
                // ApiExceptionHelper.GetException takes an AggregateException, so the ApiException
                // is wrapped to fit that signature.
                await Application.Current.MainPage.DisplayAlert("", ApiExceptionHelper.GetException(new AggregateException(e)), "Ok");
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("", ex.Message, "Ok");
            }
            finally
            {
                IsBusy = false;
                command.ChangeCanExecute();
            }
        }


        public async void ConfiguraTela()
        {
            // Async void, so callers cannot await this or catch its exceptions. If MainPage is
            // still null it waits one second on a pool thread, checking only once, then rebuilds
            // the tabs on the main thread.
            await Task.Run(() =>
            {
                if (Application.Current.MainPage == null)
                {
                    System.Threading.Thread.Sleep(1000);
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Expects MainPage to be a NavigationPage whose root is a MainTabbedPage with
                    // at least three children; tab 2 becomes the notification page or the login
                    // page, and tab 0 is always replaced with a fresh menu page.
                    var navigationPage = Application.Current.MainPage as Xamarin.Forms.NavigationPage;
                    var tela = navigationPage.RootPage as MainTabbedPage;


                    if (Settings.UsuarioLogado != null)
                    {
                        tela.Children[2] = new Xamarin.Forms.NavigationPage(new TipoNotificacaoPage());
                        tela.Children[2].IconImageSource = "ic_notificacao";
                        tela.Children[2].Title = "Notificações";
                        tela.Children[2].StyleId = "TAB_USER";
                        tela.Children[2].SetBinding(TabBadge.BadgeTextProperty, "CountNotificacoes");
                        // A total of 3 shows "3" on the badge, while 0 gives an empty string.
                        this.CountNotificacoes = App.TotalNotificacoes > 0 ? App.TotalNotificacoes.ToString() : "";
                        this.ShowSairButton = true;
                    }
                    else
                    {
                        tela.Children[2] = new NavigationPage(new Login());
                        tela.Children[2].IconImageSource = "ic_user";
                        tela.Children[2].Title = "Login";
                        tela.Children[2].StyleId = "TAB_USER";
                        this.ShowSairButton = false;
                    }

                    tela.Children[0] = new NavigationPage(new MenuLateralPage());
                    tela.Children[0].IconImageSource = "ic_menu";
                    tela.Children[0].Title = "Menu";
                    tela.Children[0].StyleId = "TAB_MENU";
                    tela.ForceLayout();

                    // The calendar button title switches on Settings.ServidorVELRELIN.
                    App.telaInicialViewModel.TituloBotaoCalendario = Settings.ServidorVELRELIN ? "CALENDÁRIOS" : "CALENDÁRIO\r\nDE OBRIGAÇÕES";
                });
            });
        }


        /// <summary>
        /// Retorna True caso tenha permissão e false caso não possua, visualize o caso de uso "Problemas de Permissão" para mais informações
        /// </summary>
        public async Task<bool> Permissao(IPageDialogService dialogService, params Permission[] permission)
        {
            // Statuses are checked one by one. The request dialog appears only when at least one
            // is not granted, and it then asks for the whole array, granted ones included. With no
            // permissions passed, nothing is checked and true is returned.
            var status = new List<PermissionStatus>();

            for (int i = 0; i < permission.Length; i++)
            {
                status.Add(await CrossPermissions.Current.CheckPermissionStatusAsync(permission[i]));
            }

            Dictionary<Permission, PermissionStatus> results = null;
            if (status.Any(x => x != PermissionStatus.Granted))
            {
                results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
            }

            // results is null only when nothing needed asking.
            if (results == null || results.All(x => x.Value == PermissionStatus.Granted))
            {
                return true;
            }


            bool isAndroid = Xamarin.Forms.Device.RuntimePlatform == "Android";
            // Off Android the settings prompt always appears, and the error page follows whatever
            // the user picks; on Android the error page appears only after MAIS TARDE.
            bool exibeTelaErro = !isAndroid;

            bool requerPermissao = true;

            if (isAndroid)
            {
                // Walks every result, granted ones included, and stops at the first one for which
                // the system would still show a rationale; in that case the method returns false
                // with no dialog and no error page.
                foreach (var result in results)
                {
                    requerPermissao = await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(result.Key);

                    if (requerPermissao)
                        break;
                }
            }
            else
            {
                requerPermissao = false;
            }


            if (!requerPermissao)
            {
                // Lists only the denied permissions.
                var negadas = results.Where(x => x.Value != PermissionStatus.Granted).Select(x => x.Key.ToString()).ToList();
                var textoNegadas = String.Join(", ", negadas);

                // The plural title is chosen when more than one permission was denied; {0}
                // takes the list of names.
                string titulo = negadas.Count > 1 ? "Permissões necessárias, {0}" : "Permissão necessária, {0}";
                // E.g. with Camera and Storage both denied, the title reads "Permissões
                // necessárias, Camera, Storage".
                bool abrirConfiguracoes = await dialogService.DisplayAlertAsync(String.Format(titulo, textoNegadas), "Para executar esta tarefa é necessário que as devidas permissões sejam concedidas", "CONFIGURAÇÕES", "MAIS TARDE");

                //caso usuario queira abrir tela de configuração para configurar manualmente.
                if (abrirConfiguracoes)
                {
                    CrossPermissions.Current.OpenAppSettings();
                }
                else
                {
                    exibeTelaErro = true;
                }

            }

            if (exibeTelaErro)
            {
                var navegacao = new NavigationParameters();
                // ErroPage receives its title and message through these two navigation parameters.
                navegacao.Add("Titulo", "ErroPage");
                navegacao.Add("Mensagem", "As permissões necessárias não foram concedidas. Acesse as configurações do aplicativo para visualizá-las.");
                await NavigationService.NavigateAsync("ErroPage", navegacao);
            }


            return false;
        }


        /// <summary>
        /// These are empty navigation and teardown hooks for subclasses to override;
        /// WebviewViewModel overrides OnNavigatedTo.
        /// </summary>
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public virtual void Destroy()
        {
        }
    }
}

/*
 * Shows the notification count for the main tabs and starts the automatic login at startup. The
 * count text is App.TotalNotificacoes, or an empty string when the total is zero or less. It is
 * computed once at construction and again on every "UpdateTotalNotificacoes" message. AutoLogin
 * drives a separate LoginViewModel.
 */
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class MainTabbedViewModel : ViewModelBase
    {
        private IPageDialogService PageDialogService { get; set; }

        public MainTabbedViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, true)
        {
            PageDialogService = pageDialogService;
            Title = "Órgão Regional Fiscalizador";
            MessagingCenter.Subscribe<Mensagem>(this, "UpdateTotalNotificacoes", (message) =>
            {
                CountNotificacoes = App.TotalNotificacoes > 0 ? App.TotalNotificacoes.ToString() : "";
            });
            CountNotificacoes = App.TotalNotificacoes > 0 ? App.TotalNotificacoes.ToString() : "";
        }

        /// <summary>
        /// Offline, this looks up the last CPF in Realm with a null password, so only a record with
        /// that login still flagged Logado matches. GetUserData then runs in the background, and
        /// any exception from it is discarded.
        /// </summary>
        public void AutoLogin()
        {
            LoginViewModel loginViewModel = new LoginViewModel(NavigationService, PageDialogService);

            if (!Settings.IsConnected)
            {
                loginViewModel.LoadUserFromDatabase(Settings.UltimoCPF, null);
            }

            Task.Run(async () =>
            {
                try
                {
                    await loginViewModel.GetUserData();
                }
                catch
                {
                }
            });
        }
    }
}

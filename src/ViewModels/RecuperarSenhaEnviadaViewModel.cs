/*
 * Shows the confirmation message handed over by the password-recovery page; on back, it returns to
 * the navigation root instead of the recovery form.
 */
using System;
using System.Threading.Tasks;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using Prism.Navigation;
using Prism.Services;
using Refit;
using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class RecuperarSenhaEnviadaViewModel : ViewModelBase
    {
        private string _mensagem;

        public string Mensagem
        {
            get { return _mensagem; }
            set
            {
                _mensagem = value;
                RaisePropertyChanged("Mensagem");
            }
        }

        public RecuperarSenhaEnviadaViewModel(INavigationService navigationService)
            : base(navigationService, showBackButton: true)
        {
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }

        /// <summary>
        /// Pops the whole stack to its root, so the user does not land back on the form that sent
        /// the request.
        /// </summary>
        public override async Task ExecuteVoltar()
        {
            await NavigationService.GoBackToRootAsync();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            string mensagem = null;


            // Without a "Mensagem" parameter the shown text is null.
            parameters.TryGetValue<string>("Mensagem", out mensagem);
            Mensagem = mensagem;


            base.OnNavigatedTo(parameters);
        }
    }
}

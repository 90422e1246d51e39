/*
 * Shows a success message received through navigation, and its back command returns to the root of
 * the navigation stack instead of the previous page.
 */
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class CadastroComSucessoViewModel : ViewModelBase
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
        public CadastroComSucessoViewModel(INavigationService navigationService)
           : base(navigationService, true)
        {
			VoltarCommand = new Command(async () => await ExecuteVoltar());
		}

		/// <summary>
		/// Overrides the base back action, so the back command skips any intermediate pages and
		/// returns straight to the root.
		/// </summary>
		public override async Task ExecuteVoltar()
		{
			await NavigationService.GoBackToRootAsync();
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
            // If the parameter is absent, TryGetValue leaves mensagem null, and that null is
            // bound.
            parameters.TryGetValue<string>("Mensagem", out var mensagem);
            Mensagem = mensagem;
            base.OnNavigatedTo(parameters);
        }
    }
}

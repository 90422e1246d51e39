/*
 * Shows an error page. OnNavigatedTo copies the Titulo and Mensagem navigation parameters into the
 * bound properties, and the back command returns through ExecuteVoltar.
 */
using System;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class ErroViewModel : ViewModelBase
    {
        private string _titulo;
        public string Titulo
        {
            get => _titulo;
            set => SetProperty(ref _titulo, value);
        }

        private string _mensagem;
        public string Mensagem
        {
            get => _mensagem;
            set => SetProperty(ref _mensagem, value);
        }

        public ErroViewModel(INavigationService navigationService)
            : base(navigationService, true)
        {
            VoltarCommand = new Command(async () => { await ExecuteVoltar(); });
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing Titulo or Mensagem key leaves that property null.
            parameters.TryGetValue("Titulo", out string titulo);
            parameters.TryGetValue("Mensagem", out string mensagem);
            Titulo = titulo;
            Mensagem = mensagem;

            base.OnNavigatedTo(parameters);
        }

    }
}

using Prism.Navigation;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class CursosViewModel : ViewModelBase
    {
        private string _appVersion;
        public string AppVersion {
            // Reads the app-wide value each time, so the backing field here is never used.
            get { return App.appVersion; }
        }

        #region Construtor
        public CursosViewModel(INavigationService navigationService) : base(navigationService, true)
        {
            TituloNavbar = "Escola de Contas";
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }
        #endregion
    }
}

/*
 * Backs the course school menu page by setting its title and back command and exposing the app
 * version.
 */
using Prism.Navigation;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class CursosViewModel : ViewModelBase
    {
        /// <summary>
        /// There is no setter or change notice, so a binding shows whatever value it last read.
        /// </summary>
        public string AppVersion {
            // Reads the app-wide value each time.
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

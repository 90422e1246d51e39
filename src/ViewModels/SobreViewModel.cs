using Prism.Navigation;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    /// <summary>
    /// About screen.
    /// </summary>
    public class SobreViewModel : ViewModelBase
    {
        private string _appVersion;

        /// <summary>
        /// Reads App.appVersion on each get. The _appVersion field is never used.
        /// </summary>
        public string AppVersion
        {
            get
            {
                return App.appVersion;
            }
        }

        public SobreViewModel(INavigationService navigationService)
            : base(navigationService, true)
        {
            TituloNavbar = "Sobre o App do TCE-ES";
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }
    }
}

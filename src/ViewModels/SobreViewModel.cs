/*
 * Supplies the About page with its title, a back command and the app version read from
 * App.appVersion.
 */
using Prism.Navigation;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class SobreViewModel : ViewModelBase
    {
        /// <summary>
        /// Reads App.appVersion on each get.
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
            // Back uses the base ExecuteVoltar.
            VoltarCommand = new Command(async () => await ExecuteVoltar());
        }
    }
}

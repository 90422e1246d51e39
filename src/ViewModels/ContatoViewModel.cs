/*
 * Backs a contact screen whose taps open social profiles, a phone dialer, a map location and
 * several websites outside the app. Every tap command goes through CommandBase and can run only
 * while IsNotBusy is true. Social links first try the app's own URI scheme and fall back to the
 * web address if that call throws. The phone link hands a tel URI to the dialer, the map link uses
 * Xamarin.Essentials, and the remaining commands open fixed web pages.
 */
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class ContatoViewModel : ViewModelBase
    {
        #region Comandos
        public Command TapFacebookCommand { get; set; }
        public Command TapYoutubeCommand { get; set; }
        public Command TapInstagramCommand { get; set; }
        public Command TapTwitterCommand { get; set; }
        public Command TapTelefoneCommand { get; set; }
        /// <summary>
        /// The commands are public with setters so the page can bind to them. Each one is assigned
        /// once, in the constructor.
        /// </summary>
        public Command TapMapaEVMELORCommand { get; set; }
        public Command TapPortalCommand { get; set; }
        public Command TapPortalTransparenciaCommand { get; set; }
        public Command TapECPCommand { get; set; }
        public Command TapCorregedoriaCommand { get; set; }
        public Command TapOuvidoriaCommand { get; set; }
        public Command TapAssessoriaImprensaCommand { get; set; }
        public Command TapIntranetCommand { get; set; }
        public Command TapWebmailCommand { get; set; }
        public Command TapServiceDeskCommand { get; set; }
        public Command TapMPECCommand { get; set; }
        public Command TapIRBCommand { get; set; }
        public Command TapAtriconCommand { get; set; }
        #endregion

        #region Construtor
        public ContatoViewModel(INavigationService navigationService) : base(navigationService, true)
        {
            TituloNavbar = "Contato";

            // VoltarCommand has no canExecute check, so going back stays available whatever the
            // busy state is.
            VoltarCommand = new Command(async () => await ExecuteVoltar());
            // Each tap command passes its own method and itself to CommandBase. The method group
            // fits because every Execute method returns Task.
            TapFacebookCommand = new Command(async () => await CommandBase(ExecuteFacebook, TapFacebookCommand), () => IsNotBusy);
            TapYoutubeCommand = new Command(async () => await CommandBase(ExecuteYoutube, TapYoutubeCommand), () => IsNotBusy);
            TapInstagramCommand = new Command(async () => await CommandBase(ExecuteInstagram, TapInstagramCommand), () => IsNotBusy);
            TapTwitterCommand = new Command(async () => await CommandBase(ExecuteTwitter, TapTwitterCommand), () => IsNotBusy);
            TapTelefoneCommand = new Command(async () => await CommandBase(ExecuteTelefone, TapTelefoneCommand), () => IsNotBusy);
            TapMapaEVMELORCommand = new Command(async () => await CommandBase(ExecuteMapaEVMELOR, TapMapaEVMELORCommand), () => IsNotBusy);
            TapPortalCommand = new Command(async () => await CommandBase(ExecutePortal, TapPortalCommand), () => IsNotBusy);
            TapPortalTransparenciaCommand = new Command(async () => await CommandBase(ExecutePortalTransparencia, TapPortalTransparenciaCommand), () => IsNotBusy);
            TapECPCommand = new Command(async () => await CommandBase(ExecuteECP, TapECPCommand), () => IsNotBusy);
            TapCorregedoriaCommand = new Command(async () => await CommandBase(ExecuteCorregedoria, TapCorregedoriaCommand), () => IsNotBusy);
            TapOuvidoriaCommand = new Command(async () => await CommandBase(ExecuteOuvidoria, TapOuvidoriaCommand), () => IsNotBusy);
            TapAssessoriaImprensaCommand = new Command(async () => await CommandBase(ExecuteAssessoriaImprensa, TapAssessoriaImprensaCommand), () => IsNotBusy);
            TapIntranetCommand = new Command(async () => await CommandBase(ExecuteIntranet, TapIntranetCommand), () => IsNotBusy);
            TapWebmailCommand = new Command(async () => await CommandBase(ExecuteWebmail, TapWebmailCommand), () => IsNotBusy);
            TapServiceDeskCommand = new Command(async () => await CommandBase(ExecuteServiceDesk, TapServiceDeskCommand), () => IsNotBusy);
            TapMPECCommand = new Command(async () => await CommandBase(ExecuteMPEC, TapMPECCommand), () => IsNotBusy);
            TapIRBCommand = new Command(async () => await CommandBase(ExecuteIRB, TapIRBCommand), () => IsNotBusy);
            TapAtriconCommand = new Command(async () => await CommandBase(ExecuteAtricon, TapAtriconCommand), () => IsNotBusy);
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Tries the app URI first. If OpenUri throws, the same page opens through its web address
        /// instead. A failure in that fallback is not caught and leaves the returned task faulted.
        /// </summary>
        async Task ExecuteFacebook()
        {
            try
            {
                Device.OpenUri(new Uri("fb://page/000000000000000"));
            }
            catch
            {
                Device.OpenUri(new Uri("https://facebook.com/orgaoexemplo/"));
            }
        }

        /// <summary>
        /// Follows the same app-first, web-fallback order as ExecuteFacebook, using the video
        /// service's URI scheme.
        /// </summary>
        async Task ExecuteYoutube()
        {
            try
            {
                Device.OpenUri(new Uri("youtube://www.youtube.com/user/orgaoexemplo"));
            }
            catch
            {
                Device.OpenUri(new Uri("https://www.youtube.com/user/orgaoexemplo"));
            }
        }

        /// <summary>
        /// Follows the same two-step order: the app scheme first, then the web profile if that
        /// throws.
        /// </summary>
        async Task ExecuteInstagram()
        {
            try
            {
                Device.OpenUri(new Uri("instagram://orgaoexemplo/"));
            }
            catch
            {
                Device.OpenUri(new Uri("https://instagram.com/orgaoexemplo/"));
            }
        }

        /// <summary>
        /// Follows the same two-step order as the other social links.
        /// </summary>
        async Task ExecuteTwitter()
        {
            try
            {
                Device.OpenUri(new Uri("twitter://orgaoexemplo"));
            }
            catch
            {
                Device.OpenUri(new Uri("https://twitter.com/orgaoexemplo"));
            }
        }

        /// <summary>
        /// Passes a tel URI, which the platform hands to the dialer. There is no fallback, so any
        /// exception from OpenUri ends up in the returned task.
        /// </summary>
        async Task ExecuteTelefone()
        {
            Device.OpenUri(new Uri("tel:+550000000000"));
        }

        /// <summary>
        /// Opens the device's map app at fixed coordinates with a display name. Any exception is
        /// swallowed, so a failed launch just leaves the screen unchanged.
        /// </summary>
        async Task ExecuteMapaEVMELOR()
        {
            try
            {
                var location = new Location(-20.311674, -40.290421);
                var options = new MapLaunchOptions { Name = "Orgao Exemplo" };
                // This is the only Execute method here that awaits anything. The others run
                // synchronously and return an already completed task.
                await Map.OpenAsync(location, options);
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Opens the site in the external browser. Unlike the social links, it has no try/catch
        /// around it.
        /// </summary>
        async Task ExecutePortal()
        {
            Device.OpenUri(new Uri("https://www.orgao.example/"));
        }

        async Task ExecutePortalTransparencia()
        {
            Device.OpenUri(new Uri("https://transparencia.orgao.example/"));
        }

        /// <summary>
        /// Each of the remaining methods opens one fixed web address in the same way, with no error
        /// handling.
        /// </summary>
        async Task ExecuteECP()
        {
            Device.OpenUri(new Uri("https://escola.orgao.example/"));
        }

        async Task ExecuteCorregedoria()
        {
            Device.OpenUri(new Uri("https://www.orgao.example/corregedoria/"));
        }

        async Task ExecuteOuvidoria()
        {
            Device.OpenUri(new Uri("https://www.orgao.example/ouvidoria/"));
        }

        async Task ExecuteAssessoriaImprensa()
        {
            Device.OpenUri(new Uri("https://www.orgao.example/imprensa/assessoria-de-comunicacao/"));
        }

        async Task ExecuteIntranet()
        {
            Device.OpenUri(new Uri("https://www.orgao.example/intranet/"));
        }

        async Task ExecuteWebmail()
        {
            Device.OpenUri(new Uri("https://webmail.orgao.example/"));
        }

        async Task ExecuteServiceDesk()
        {
            Device.OpenUri(new Uri("https://servicedesk.orgao.example/"));
        }

        async Task ExecuteMPEC()
        {
            Device.OpenUri(new Uri("https://www.mpc.es.gov.br/"));
        }

        async Task ExecuteIRB()
        {
            Device.OpenUri(new Uri("https://irbcontas.org.br/"));
        }

        async Task ExecuteAtricon()
        {
            Device.OpenUri(new Uri("http://www.atricon.org.br/"));
        }
        #endregion
    }
}

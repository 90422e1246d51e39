/*
 * Backs the home screen, where eight tap commands each open one section of the app. Every command
 * runs its own Execute method through the base class's CommandBase, passing itself along, and its
 * availability is tied to IsNotBusy. Most sections are pushed as newly built pages onto the
 * navigation stack of Application.Current.MainPage, not through the injected Prism navigation
 * service. The calendar can open as a popup through the injected popup navigation instead,
 * depending on a setting. Two bindable values, a calendar button title and a height, are stored
 * with SetProperty.
 */
namespace BelriTia.ViewModels
{
    using Rg.Plugins.Popup.Contracts;
    using Rg.Plugins.Popup.Pages;
    using Xamarin.Forms;
    using Helpers;
    using System.Threading.Tasks;
    using Prism.Navigation;
    using Prism.Services;
    using BelriTia.Views;

    public class TelaInicialViewModel : ViewModelBase
    {
        private string _tituloBotaoCalendario;
        private double _height;
        /// <summary>
        /// SetProperty writes the backing field and raises the change notification, so a view bound
        /// to this title updates when it is reassigned.
        /// </summary>
        public string TituloBotaoCalendario {
            get { return _tituloBotaoCalendario; }
            set {
                SetProperty(ref _tituloBotaoCalendario, value);
            }
        }
        public double Height
        {
            get { return _height; }
            set
            {
                SetProperty(ref _height, value);
            }
        }
        public Command TapProcessoProtocoloCommand { get; set; }
        public Command TapNoticiasCommand { get; set; }
        public Command TapSessoesCommand { get; set; }
        public Command TapCalendarioCommand { get; set; }
        public Command TapOuvidoriaCommand { get; set; }
        public Command TapCidadesCommand { get; set; }
        public Command TapDiarioCommand { get; set; }
        public Command TapCursosCommand { get; set; }
        /// <summary>
        /// Used only by ExecuteCalendario, to show the calendar choice as a popup above the current
        /// page.
        /// </summary>
        private IPopupNavigation popupNavigation;
        public TelaInicialViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IPopupNavigation popupNavigation)
            : base(navigationService, false)
        {
            this.popupNavigation = popupNavigation;
            LogoNavbarVisivel = true;
            // Each lambda names its own command property, which is assigned in this same
            // statement; the lambda reads the property only when the command runs, so CommandBase
            // receives the finished command instance.
            TapProcessoProtocoloCommand = new Command(async () => await CommandBase(ExecuteProcessoProtocolo, TapProcessoProtocoloCommand), () => IsNotBusy);
            TapNoticiasCommand = new Command(async () => await CommandBase(ExecuteNoticias, TapNoticiasCommand), () => IsNotBusy);
            TapSessoesCommand = new Command(async () => await CommandBase(ExecuteSessoes, TapSessoesCommand), () => IsNotBusy);
            TapCalendarioCommand = new Command(async () => await CommandBase(ExecuteCalendario, TapCalendarioCommand), () => IsNotBusy);
            TapOuvidoriaCommand = new Command(async () => await CommandBase(ExecuteOuvidoria, TapOuvidoriaCommand), () => IsNotBusy);
            TapCidadesCommand = new Command(async () => await CommandBase(ExecuteCidades, TapCidadesCommand), () => IsNotBusy);
            TapDiarioCommand = new Command(async () => await CommandBase(ExecuteDiario, TapDiarioCommand), () => IsNotBusy);
            TapCursosCommand = new Command(async () => await CommandBase(ExecuteCursos, TapCursosCommand), () => IsNotBusy);
        }        

        private async Task ExecuteProcessoProtocolo()
        {
            // A new page instance is built on every tap, so tapping the same section twice pushes
            // two separate pages.
            await Application.Current.MainPage.Navigation.PushAsync(new ConsultaPage());
        }
        private async Task ExecuteNoticias()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new NoticiaPage());
        }
        private async Task ExecuteSessoes()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new SessoesPage());
        }
        private async Task ExecuteDiario()
        {
            // The official diary has no page of its own; a general web view page is opened at the
            // address kept in Settings.UrlDiarioOficialContas.
            await Application.Current.MainPage.Navigation.PushAsync(new WebviewPage(Settings.UrlDiarioOficialContas));
        }
        private async Task ExecuteCursos()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new CursoCategoriaPage());
        }

        /// <summary>
        /// When Settings.ServidorVELRELIN is true a popup lets the user choose a calendar; otherwise
        /// the event calendar page is pushed directly.
        /// </summary>
        private async Task ExecuteCalendario()
        {
            if (Settings.ServidorVELRELIN)
            {
                // The popup goes through the popup stack rather than the main page's navigation,
                // and the true argument animates it.
                await popupNavigation.PushAsync(new SelecaoCalendarioPage(), true);
            } else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new EventoCalendarioPage());
            }            
        }

        private async Task ExecuteOuvidoria()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new OuvidoriaWebviewPage());
        }
        private async Task ExecuteCidades()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new CidadesWebviewPage());
        }
    }
}

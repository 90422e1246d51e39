/*
 * Handles a popup that picks between two calendars. Each command closes the top popup first and
 * then pushes an EventoCalendarioPage for the chosen calendar. The pages are pushed directly on
 * Application.Current.MainPage's navigation stack, not through Prism's NavigationService.
 */
using Prism.Navigation;
using Refit;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Threading.Tasks;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using BelriTia.Views;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class SelecaoCalendarioViewModel : ViewModelBase
    {
        IPopupNavigation popupNavigation;
        public Command CalendarioObrigacaoCommand { get; set; }
        public Command CalendarioServidorCommand { get; set; }
        public SelecaoCalendarioViewModel(INavigationService navigationService, IPopupNavigation popupNavigation)
            : base(navigationService, true)
        {
            this.popupNavigation = popupNavigation;
            VoltarCommand = new Command(async () => await ExecuteVoltar());
            // Both commands run through CommandBase and are enabled only while IsNotBusy.
            CalendarioObrigacaoCommand = new Command(async () => await CommandBase(async () => await ExecuteCalendarioObrigacao(), CalendarioObrigacaoCommand), () => IsNotBusy);
            CalendarioServidorCommand = new Command(async () => await CommandBase(async () => await ExecuteCalendarioServidor(), CalendarioServidorCommand), () => IsNotBusy);
        }

        public async Task ExecuteCalendarioObrigacao()
        {
            await popupNavigation.PopAsync();
            // The page receives one string naming the calendar to show.
            await Application.Current.MainPage.Navigation.PushAsync(new EventoCalendarioPage(new string[] { "CalendarioObrigacoes" }));

        }

        public async Task ExecuteCalendarioServidor()
        {
            await popupNavigation.PopAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new EventoCalendarioPage(new string[] { "CalendarioServidor" }));
        }
    }
}

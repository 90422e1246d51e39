/*
 * Home page that hides its navigation bar, shares its view model through a static App field, and
 * on each appearance sets logout visibility and the calendar button title from settings.
 */
using Prism.Navigation;
using Prism.Services;
using BelriTia.Constants;
using BelriTia.Helpers;
using BelriTia.ViewModels;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class TelaInicial : ContentPage
    {
        public TelaInicial()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            App.telaInicialViewModel = BindingContext as TelaInicialViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as TelaInicialViewModel).ShowSairButton = Settings.UsuarioLogado != null;
            // Reads through the static field set in the constructor; without ServidorVELRELIN the
            // title spans two lines.
            App.telaInicialViewModel.TituloBotaoCalendario = Settings.ServidorVELRELIN ? "CALENDÁRIOS" : "CALENDÁRIO\r\nDE OBRIGAÇÕES";
            SafeAreaHelper.SetSafeArea(this);
        }
    }
}

/*
 * Code-behind for a login page that hides the navigation bar and forwards page and entry events to
 * its LoginViewModel: on appearing, it disables the button and restores the last CPF, and on edits
 * it re-checks the button and CPF.
 */
using Prism.Mvvm;
using BelriTia.Helpers;
using BelriTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The static App field gets null if the XAML-set BindingContext is not a
            // LoginViewModel.
            App.loginViewModel = this.BindingContext as LoginViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);
            (BindingContext as LoginViewModel).BotaoHabilitado = false;
            (BindingContext as LoginViewModel).RecuperarUltimoCPF();
        }

        /// <summary>
        /// On each keystroke, button state is recomputed before the CPF check, which gets false
        /// here.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            (BindingContext as LoginViewModel).HabilitaBotao();
            (BindingContext as LoginViewModel).VerificaCpfInvalido(false);
        }

        /// <summary>
        /// Losing focus runs the same CPF check with true.
        /// </summary>
        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as LoginViewModel).VerificaCpfInvalido(true);
        }
    }
}

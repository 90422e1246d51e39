/*
 * Drives a change-password page: the constructor keeps an optional query string, OnAppearing
 * disables the submit button and passes the token after '=' to the view model, and password edits
 * update a strength bar and ask the view model to recheck the button.
 */
using System;
using BelriTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelriTia.Helpers;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlterarSenhaPage : ContentPage
    {
        private string queryString;
        /// <summary>
        /// Only the first argument is kept, and only when one is passed.
        /// </summary>
        public AlterarSenhaPage(params string[] args)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            if (args.Length > 0)
                queryString = args[0];
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SafeAreaHelper.SetSafeArea(this);

            var viewModel = BindingContext as AlterarSenhaViewModel;
            viewModel.BotaoHabilitado = false;

            // For example, "token=abc" gives the token "abc".
            if (queryString != null)
                viewModel.Token = queryString.Split('=')[1];
        }

        private void Senha_Unfocused(object sender, FocusEventArgs e)
        {
            var context = BindingContext as AlterarSenhaViewModel;

            context.HabilitaBotao();
        }

        private void Senha_TextChanged(object sender, TextChangedEventArgs e)
        {
            var context = BindingContext as AlterarSenhaViewModel;

            // An empty field hides the bar and skips the strength check and the button recheck.
            ForcaSenha.IsVisible = Senha.Text.Length > 0;

            if (ForcaSenha.IsVisible)
            {
                double percentual = Util.ForcaSenha(Senha.Text, 8, true, true, true, true, true);

                // Exactly 0.6, compared with a tolerance because the value is a double, shows
                // orange.
                if (Math.Abs(percentual - 0.6) < 0.0000001)
                    ForcaSenha.ProgressColor = Color.Orange;
                else if (percentual > 0.6)
                    ForcaSenha.ProgressColor = Color.Green;
                else
                    ForcaSenha.ProgressColor = Color.Red;

                // Animates the bar to the new fraction over 250 ms.
                ForcaSenha.ProgressTo(percentual, 250, Easing.Linear);

                context.HabilitaBotao();
            }
        }
    }
}

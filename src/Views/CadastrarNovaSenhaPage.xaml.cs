/*
 * Lets a user set a new password: an optional first constructor argument is kept as a query string
 * whose value after the first '=' becomes the view model's Token when the page appears, and each
 * password edit redraws a colored strength bar and asks the view model to re-check the button.
 */
using System;

using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class CadastrarNovaSenhaPage : ContentPage
    {
        private string queryString = null;
        public CadastrarNovaSenhaPage(params string[] args)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // With no arguments queryString stays null, so OnAppearing leaves Token untouched.
            if (args.Length > 0)
            {
                queryString = args[0];
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);

            if (queryString != null)
            {
                (this.BindingContext as ViewModels.CadastrarNovaSenhaViewModel).Token = queryString.Split('=')[1];
            }
        }

        private void Senha_Unfocused(object sender, FocusEventArgs e)
        {
            (this.BindingContext as ViewModels.CadastrarNovaSenhaViewModel).HabilitaBotao();
        }

        private void Senha_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty field hides the bar and skips both scoring and the button check.
            ForcaSenha.IsVisible = Senha.Text.Length > 0;

            if (ForcaSenha.IsVisible)
            {
                double forca = Util.ForcaSenha(Senha.Text, 8, true, true, true, true, true);
                Color cor = new Color();

                // Compared with a tolerance because a double rarely equals 0.6 exactly; for
                // example 0.6 gives orange, 0.8 green, 0.4 red.
                if (Math.Abs(forca - 0.6) < 0.0000001)
                {
                    cor = Color.Orange;
                }
                else if (forca > 0.6)
                {
                    cor = Color.Green;
                }
                else
                {
                    cor = Color.Red;
                }

                ForcaSenha.ProgressColor = cor;
                // Animates the bar linearly to the score over 250 ms.
                ForcaSenha.ProgressTo(forca, 250, Easing.Linear);
                (this.BindingContext as ViewModels.CadastrarNovaSenhaViewModel).HabilitaBotao();
            }

        }
    }

}

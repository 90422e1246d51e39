/*
 * Code-behind for a signup page that reacts to input by calling HabilitaBotao on the page's
 * CadastroViewModel binding context. Typing a password shows a strength bar colored and animated
 * from Util.ForcaSenha's score. A switch for an unknown mother clears and disables the mother-name
 * field, keeping the typed name in NomeMaeTemp for restoring. Each appearance disables the button
 * and calls RecuperarUltimoCPF.
 */
using System;
using BelriTia.Helpers;
using BelriTia.ViewModels;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class Cadastro : ContentPage
    {
        private void Senha_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The bar shows only while the password has at least one character.
            ForcaSenha.IsVisible = Senha.Text.Length > 0;

            if (ForcaSenha.IsVisible)
            {
                var forca = Util.ForcaSenha(Senha.Text, 8, true, true, true, true, true);
                Color color = new Color();
                
                // The score is compared to 0.60 with a small tolerance because it is a double:
                // exactly 0.60 gives orange, 0.75 green, 0.40 red.
                if (Math.Abs(forca - 0.60) < 0.0000001)
                {
                    color = Color.Orange;
                }
                else if (forca > 0.60)
                {
                    color = Color.Green;
                }
                else
                {
                    color = Color.Red;
                }

                ForcaSenha.ProgressColor = color;
                // Animates the bar to the score over 250 ms.
                ForcaSenha.ProgressTo(forca, 250, Easing.Linear);

                (BindingContext as CadastroViewModel).HabilitaBotao();
            }
        }

        private void Cpf_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as CadastroViewModel).HabilitaBotao();
        }

        private void NomeMae_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as CadastroViewModel).HabilitaBotao();
        }

        private void Nascimento_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as CadastroViewModel).HabilitaBotao();
        }

        private void Email_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as CadastroViewModel).HabilitaBotao();
        }

        private void Senha_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as CadastroViewModel).HabilitaBotao();
        }

        /// <summary>
        /// Holds the last non-null mother name so it survives toggling the switch on and off.
        /// </summary>
        private string NomeMaeTemp;

        private void MaeDesconhecida_Toggled(object sender, ToggledEventArgs e)
        {
            // Saved only when non-null, so switching on, which sets the name to null, cannot erase
            // the stored copy.
            if ((BindingContext as CadastroViewModel).NomeMae != null)
            {
                NomeMaeTemp = (BindingContext as CadastroViewModel).NomeMae;
            }

            NomeMae.BackgroundColor = e.Value ? Color.FromHex("#f2f2f2") : Color.White;
            (BindingContext as CadastroViewModel).NomeMae = e.Value ? null : NomeMaeTemp;
            (BindingContext as CadastroViewModel).NomeMaeHabilitado = !e.Value;
            (BindingContext as CadastroViewModel).HabilitaBotao();
        }

        public Cadastro()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);

            (BindingContext as CadastroViewModel).BotaoHabilitado = false;
            (BindingContext as CadastroViewModel).RecuperarUltimoCPF();
        }
    }
}

/*
 * Code-behind for a page that hides its navigation bar, applies safe-area insets on appearing, and
 * re-runs the bound ConsultaViewModel's ValidaFormulario on appearing and whenever any of six
 * fields loses focus.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelriTia.Helpers;
using BelriTia.ViewModels;

namespace BelriTia.Views
{
    public partial class ConsultaPage : ContentPage
    {
        public ConsultaPage()
        {
            InitializeComponent();
            // Hides the bar for this page alone.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Validating on appearing sets the form state before any field is touched; BindingContext
        /// must already be a ConsultaViewModel.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);

            (BindingContext as ConsultaViewModel).ValidaFormulario();
        }

        /// <summary>
        /// Like the five handlers below, validates when a field loses focus rather than on each
        /// keystroke.
        /// </summary>
        private void Numero_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as ConsultaViewModel).ValidaFormulario();
        }

        private void Ano_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as ConsultaViewModel).ValidaFormulario();
        }

        private void Nome_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as ConsultaViewModel).ValidaFormulario();
        }

        private void Procurador_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as ConsultaViewModel).ValidaFormulario();
        }

        private void Cpf_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as ConsultaViewModel).ValidaFormulario();
        }

        private void OabProcurador_Unfocused(object sender, FocusEventArgs e)
        {
            (BindingContext as ConsultaViewModel).ValidaFormulario();
        }
    }
}

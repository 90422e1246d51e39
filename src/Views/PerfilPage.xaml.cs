using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class PerfilPage : ContentPage
    {
        /// <summary>
        /// Hides the system navigation bar because the XAML draws its own NavbarControl at the top
        /// instead.
        /// </summary>
        public PerfilPage()
        {
            InitializeComponent();
            Title = "Perfil";

            // Ocultar a NavigationBar
            NavigationPage.SetHasNavigationBar(this, false);
            
        }
        /// <summary>
        /// Reapplies the safe area each time the page appears, after the base handler runs.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Ajusta a \u00E1rea segura para o conte\u00FAdo na p\u00E1gina inteira
            Helpers.SafeAreaHelper.SetSafeArea(this);

        }
    }
}

/*
 * Builds a carousel page with its title set and the navigation bar hidden, and calls the safe-area
 * helper whenever the page appears.
 */
using BelriTia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IdentidadeFuncionalPage : CarouselPage
    {
        public IdentidadeFuncionalPage()
        {
            InitializeComponent();
            this.Title = "Identidade funcional";
            NavigationPage.SetHasNavigationBar(this, false);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Called here rather than in the constructor, so it runs on every appearance, after
            // the base handling.
            SafeAreaHelper.SetSafeArea(this);
        }
    }
}

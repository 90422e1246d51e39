/*
 * Content page that loads its XAML layout and hides the navigation bar once at construction, then
 * reapplies safe-area handling every time it appears.
 */
namespace BelriTia.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using BelriTia.CustomControls;
    using BelriTia.Helpers;
    
    
    public partial class ConfiguracaoDsnvPage : global::Xamarin.Forms.ContentPage
    {
        
        public ConfiguracaoDsnvPage()
        {
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Called on each appearance, after the base handler, rather than in the constructor.
            SafeAreaHelper.SetSafeArea(this);
        }
    }
}

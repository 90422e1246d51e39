using Xamarin.Forms;

namespace BelriTia.Views
{
    /// <summary>
    /// Tabs Menu, Início and Login; ViewModelBase.ConfiguraTela swaps Menu and Login after a login or
    /// logout. The app opens on Início.
    /// </summary>
    public partial class MainTabbedPage : TabbedPage
    {
        public MainTabbedPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            CurrentPage = Children[1];
        }
    }
}

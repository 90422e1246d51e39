/*
 * Popup page that passes a protocol id and a tracking flag, with null read as false, to the view
 * model found in its BindingContext.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnotacaoAcompanhamentoProtocoloPage : PopupPage
    {
        public AnotacaoAcompanhamentoProtocoloPage(long idProtocolo, bool? acompanhando)
        {
            InitializeComponent();
            // Hides the navigation bar that a NavigationPage would otherwise show above this page.
            NavigationPage.SetHasNavigationBar(this, false);
            (base.BindingContext as ViewModels.AnotacaoAcompanhamentoProtocoloViewModel).IdProtocolo = idProtocolo;
            (base.BindingContext as ViewModels.AnotacaoAcompanhamentoProtocoloViewModel).Acompanhando = acompanhando.HasValue ? acompanhando.Value : false;
        }
    }
}

/*
 * Popup page whose constructor hands a process id and a tracking flag to the view model held in
 * its BindingContext, turning a null flag into false.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnotacaoAcompanhamentoProcessoPage : PopupPage
    {
        public AnotacaoAcompanhamentoProcessoPage(long idProcesso, bool? acompanhando)
        {
            // Must come before the assignments below, which read BindingContext and cast it to the
            // view model type.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            (base.BindingContext as ViewModels.AnotacaoAcompanhamentoProcessoViewModel).IdProcesso = idProcesso;
            (base.BindingContext as ViewModels.AnotacaoAcompanhamentoProcessoViewModel).Acompanhando = acompanhando.HasValue ? acompanhando.Value : false;
        }
    }
}

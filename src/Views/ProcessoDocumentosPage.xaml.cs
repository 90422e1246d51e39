using BelriTia.Helpers;
using BelriTia.ViewModels;
using Xamarin.Forms;

namespace BelriTia.Views
{
    /// <summary>
    /// Documents of a case, or of its archive when opened with Acervo; a tap opens the PDF.
    /// </summary>
    public partial class ProcessoDocumentosPage : ContentPage
    {
        public ProcessoDocumentosPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                (BindingContext as ProcessoDocumentosViewModel).VisualizarDocumentoExecute(e.Item);
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}

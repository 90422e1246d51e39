/*
 * Code-behind for a Xamarin.Forms page that hides the navigation bar, applies safe-area spacing
 * each time the page appears, and hands taps on process and protocol list rows to the
 * AcompanhamentosViewModel in BindingContext. A tapped Processo passes its IdProcesso to Detalhar,
 * and a tapped Protocolo passes its NumeroCompleto to DetalharProtocolo.
 */
using System.Collections.ObjectModel;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcompanhamentosPage : ContentPage
    {
        public AcompanhamentosPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not just once in the constructor.
            SafeAreaHelper.SetSafeArea(this);
        }

        private void ListView_Processo_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Tapping can report a null item, so it is ignored here.
            if (e.Item == null)
                return;

            // Items must be Processo, or the cast yields null and the next line throws.
            var p = e.Item as Processo;
            long id = p.IdProcesso;
            var ctx = (BindingContext as AcompanhamentosViewModel);
            // The selection is cleared afterwards so the same row can be tapped again.
            ctx.Detalhar(id);
            ((ListView)sender).SelectedItem = null;
        }
        private void ListView_Processo_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Once the view model reports no more process records, nothing more is checked.
            if ((BindingContext as AcompanhamentosViewModel).EndRecordsProcesso)
                return;

            var lista = ((ListView)sender).ItemsSource as ObservableCollection<Processo>;
            if (!IsBusy && lista.Count > 0)
            {
            }
        }

        private void ListView_Protocolo_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            // Items must be Protocolo, for the same cast reason as above.
            var p = e.Item as Protocolo;
            string id = p.NumeroCompleto;
            var ctx = (BindingContext as AcompanhamentosViewModel);
            ctx.DetalharProtocolo(id);
            ((ListView)sender).SelectedItem = null;
        }
        private void ListView_Protocolo_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if ((BindingContext as AcompanhamentosViewModel).EndRecordsProcesso)
                return;

            var lista = ((ListView)sender).ItemsSource as ObservableCollection<Protocolo>;
            if (!IsBusy && lista.Count > 0)
            {
            }
        }
    }
}

/*
 * Code-behind for a paged list of process search results. It hides the navigation bar, applies
 * safe-area spacing whenever the page appears, and sends each tapped row's IdProcesso to the view
 * model's Detalhar. As the user scrolls, it asks the view model for the next page once the last
 * loaded item comes into view.
 */
using System.Collections.ObjectModel;
using BelriTia.CustomControls;
using BelriTia.Model;
using BelriTia.ViewModels;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class ResultadoConsultaProcessoPage : ContentPage
    {
        public ResultadoConsultaProcessoPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Helpers.SafeAreaHelper.SetSafeArea(this);
        }

        /// <summary>
        /// The selection is cleared after handling so that tapping the same row again raises
        /// ItemTapped again.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                long idProcesso = (e.Item as Processo).IdProcesso;

                (this.BindingContext as ResultadoConsultaProcessoViewModel).Detalhar(idProcesso);
                (sender as ListView).SelectedItem = null;
            }
        }

        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            ResultadoConsultaProcessoViewModel context = this.BindingContext as ResultadoConsultaProcessoViewModel;

            // Once the view model reports EndRecords, no further pages are requested.
            if (context.EndRecords)
            {
                return;
            }

            ObservableCollection<Processo> processos = (sender as ListView).ItemsSource as ObservableCollection<Processo>;

            // An empty list is skipped before indexing, since it has no last item to compare
            // against.
            if (IsBusy || processos.Count == 0)
            {
                return;
            }

            // Only the row matching the last loaded item triggers paging, so the offset grows by
            // one page of MAX_RECORDS per visit to the end (0, 20, 40…) before DataBind(false)
            // fetches more.
            if (e.Item as Processo == processos[processos.Count - 1])
            {
                context.StartRecord = context.StartRecord + ResultadoConsultaProcessoViewModel.MAX_RECORDS;
                context.DataBind(false);
            }
        }
    }
}

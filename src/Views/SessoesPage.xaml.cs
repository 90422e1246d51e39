/*
 * Shows a list of sessions that loads more rows as the user scrolls, and passes tapped rows to the
 * view model bound as BindingContext, which must be a SessoesViewModel.
 */
using Xamarin.Forms;
using BelriTia.ViewModels;
using System.Collections.ObjectModel;
using BelriTia.Model;
using BelriTia.Helpers;
using Rg.Plugins.Popup.Services;

namespace BelriTia.Views
{
	public partial class SessoesPage : ContentPage
    {

        public SessoesPage()
        {
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the safe-area padding is set again each time the page
            // returns.
            SafeAreaHelper.SetSafeArea(this);
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            // After the row is handed to ExecuteSessao, clearing SelectedItem removes the row's
            // highlight.
            if (e.Item != null)
            {
                (this.BindingContext as SessoesViewModel).ExecuteSessao(e.Item);
                (sender as ListView).SelectedItem = null;
            }
        }

        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            SessoesViewModel sessoesViewModel = this.BindingContext as SessoesViewModel;
            // Once the view model reports EndRecords, scrolling loads nothing more.
            if (sessoesViewModel.EndRecords) return;

			var items = (sender as ListView).ItemsSource as ObservableCollection<Sessao>;
            // IsBusy here is the page's own flag, not the view model's; an empty list has no last
            // row to compare.
            if (IsBusy || items.Count == 0) return;

			// Only the last loaded row appearing pages forward: StartRecord rises by MAX_RECORDS,
			// e.g. 0 to 20, before DataBind(false) loads the next batch.
			if ((Sessao)e.Item == items[items.Count - 1])
            {
                sessoesViewModel.StartRecord = sessoesViewModel.StartRecord + SessoesViewModel.MAX_RECORDS;
                sessoesViewModel.DataBind(false);
            }
        }
    }
}

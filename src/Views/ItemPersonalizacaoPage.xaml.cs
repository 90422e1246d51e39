/*
 * Shows a list of personalization items, each with a switch, and forwards switch changes to the
 * page's view model. Each switch gets its Toggled handler when its binding context changes; that
 * handler climbs from the switch to its cell, reads the cell's item and passes the item's Id to
 * Toggle. Tapped rows are deselected straight away.
 */
using BelriTia.Model;
using BelriTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemPersonalizacaoPage : ContentPage
    {
        public ItemPersonalizacaoPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Applied on every appearance, not only at construction.
            Helpers.SafeAreaHelper.SetSafeArea(this);
            
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) { return; }

            ((ListView)sender).SelectedItem = null;
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // Expects the switch to sit exactly two parents below its ViewCell.
            var item = ((Switch)sender).Parent.Parent as ViewCell;
            var itempersonalizacao = item.BindingContext as ItemPersonalizacao;
            // Cells without an ItemPersonalizacao context are ignored.
            if (itempersonalizacao != null)
            {
                (BindingContext as ItemPersonalizacaoViewModel).Toggle(itempersonalizacao.Id);
            }
        }

        private void Switch_BindingContextChanged(object sender,System.EventArgs e)
        {
            var switcher = sender as Switch;
            if (switcher == null) { return; }
            // Runs on each binding-context change, so the handler is taken off first and a recycled
            // cell stays subscribed once.
            switcher.Toggled -= Switch_Toggled;
            switcher.Toggled += Switch_Toggled;
        }
    }
}

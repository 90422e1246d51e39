/*
 * A Xamarin.Forms page, shown without a navigation bar, that calls the safe-area helper each time
 * it appears and clears the list selection after a tap.
 */
using BelriTia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MovimentacaoPage : ContentPage
    {
        public MovimentacaoPage()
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
            // Setting SelectedItem to null removes the highlight left by the tap.
            if (e.Item != null)
            {
                (sender as ListView).SelectedItem = null;
            }
        }
    }
}

/*
 * Side menu page that copies the logged-in user's profile from Settings into its view model each
 * time it appears, hiding the profile area when nobody is logged in, and passes tapped menu items
 * to the view model.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using BelriTia.Helpers;
using BelriTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.IO;
using BelriTia.Model;

namespace BelriTia.Views
{
    public partial class MenuLateralPage : ContentPage
    {
        public MenuLateralPage()
        {
            InitializeComponent();
            this.Title = "Menu";
            // Publishes the XAML-created view model through a static on App; it is null if the
            // binding context is another type.
            App.menuLateralViewModel = this.BindingContext as MenuLateralViewModel;

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SafeAreaHelper.SetSafeArea(this);
            // Reloading on every appearance picks up logins and logouts made elsewhere.
            CarregaDadosPerfil();
        }

        public void CarregaDadosPerfil()
        {
            var vm = this.BindingContext as MenuLateralViewModel;
            vm.UserVisible = Settings.UsuarioLogado != null;
            vm.UserNotVisible = Settings.UsuarioLogado == null;

            if (vm.UserVisible)
            {
                vm.UserNomeCompleto = Settings.UsuarioLogado.NomeCompleto;
                vm.UserCpf = Settings.UsuarioLogado.Cpf;
                vm.UserEmail = Settings.UsuarioLogado.Email;
                // Without a photo the previous image stays; the lambda rereads Settings whenever
                // the stream is opened.
                vm.UserImage = Settings.UsuarioLogado.Foto != null ? ImageSource.FromStream(() => new MemoryStream(Settings.UsuarioLogado.Foto)) : vm.UserImage;

                // The first space-separated word becomes the short name, e.g. "Ana Maria Silva"
                // gives "Ana".
                string[] nomes = Settings.UsuarioLogado.NomeCompleto.Split(' ');
                vm.UserNome = nomes[0];
            }
        }

        void ListView_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                var list = sender as ListView;
                // Clearing the selection removes the highlight from the tapped row.
                list.SelectedItem = null;
                (BindingContext as MenuLateralViewModel).SelecionarItem(e.Item as MenuLateral);
            }
        }
    }
}

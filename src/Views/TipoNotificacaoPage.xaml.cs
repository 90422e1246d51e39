/*
 * A Xamarin.Forms page, without a navigation bar, that fills its TipoNotificacaoViewModel at
 * construction and reloads it whenever a "UpdateCentralNotificacoes" Mensagem arrives while a user
 * is logged in. Row taps and context-menu deletes go to the view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelriTia.Helpers;
using BelriTia.ViewModels;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipoNotificacaoPage : ContentPage
    {
        public TipoNotificacaoPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Handlers may run off the UI thread, so the reload is marshalled to the main thread,
            // and it is skipped while Settings.UsuarioLogado is null.
            MessagingCenter.Subscribe<Mensagem>(this, "UpdateCentralNotificacoes", message => {
                if (Settings.UsuarioLogado != null)
                {
                    Device.BeginInvokeOnMainThread(() => {
                        Load();
                    });
                }
            });
            Load();
        }

        /// <summary>
        /// LoadData runs on the main thread once the DataBind task finishes, whether that task
        /// completed or faulted.
        /// </summary>
        private void Load()
        {
            (BindingContext as TipoNotificacaoViewModel).DataBind()
            .ContinueWith(r =>
            {
                Device.BeginInvokeOnMainThread(() => {
                    (BindingContext as TipoNotificacaoViewModel).LoadData();
                });
            });

        }

        /// <summary>
        /// Re-runs LoadData on every appearance without DataBind, and shows the Sair button only
        /// when a user is logged in.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            SafeAreaHelper.SetSafeArea(this);
            (BindingContext as TipoNotificacaoViewModel).LoadData();
            (BindingContext as TipoNotificacaoViewModel).ShowSairButton = Settings.UsuarioLogado != null;
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing SelectedItem stops the tapped row from staying highlighted.
            if (e.Item != null)
            {
                (sender as ListView).SelectedItem = null;
                (BindingContext as TipoNotificacaoViewModel).AbrirNotificacoes(e.Item);
            }
        }

        void Apagar_Clicked(object sender, EventArgs e)
        {
            // Throws InvalidCastException if the sender is not a MenuItem.
            var mi = ((MenuItem)sender);
            (BindingContext as TipoNotificacaoViewModel).ExecuteApagar(mi.CommandParameter);
        }
    }
}

using System;
using System.Collections.Generic;
using BelriTia.Helpers;
using BelriTia.ViewModels;
using Xamarin.Forms;

namespace BelriTia.Views
{
    /// <summary>
    /// Notifications of one type (opened by navigation with IdTipoNotificacao), or the ones a push
    /// names (opened with their ids).
    /// </summary>
    public partial class Notificacao : ContentPage
    {
        private NotificacaoViewModel Context => BindingContext as NotificacaoViewModel;

        public Notificacao()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public Notificacao(List<long> idsNotificacao) : this()
        {
            Context.LoadData(idsNotificacao: idsNotificacao);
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
                (sender as ListView).SelectedItem = null;
                Context.Navegar(e.Item as Model.Notificacao);
            }
        }

        /// <summary>Puts the next older batch of the type's stored notifications at the top.</summary>
        private void CarregarAnteriores_Clicked(object sender, EventArgs e)
        {
            Context.skip = Context.Notificacoes.Count;
            Context.LoadData();
        }

        private void Apagar_Clicked(object sender, EventArgs e)
        {
            Context.ExecuteApagar(((MenuItem)sender).CommandParameter);
        }
    }
}

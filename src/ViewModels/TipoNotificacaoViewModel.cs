/*
 * Builds the per-type notification list from notifications stored locally in Realm, and lets the
 * user delete a type's read notifications. LoadData reads every stored Notificacao, resets the
 * app-wide unread total, and groups the notifications into TipoNotificacao rows, each with its
 * unread count and newest creation date. It then replaces the bound collection and the NoRecords
 * flag. AbrirNotificacoes navigates to one type's notifications by passing its id. ExecuteApagar
 * asks for confirmation, then deletes the read notifications of that type in a write transaction
 * and updates the list.
 */
namespace BelriTia.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Model;
    using Xamarin.Forms;
    using Helpers;
    using Prism.Navigation;
    using Prism.Services;
    using Rg.Plugins.Popup.Contracts;
    using BelriTia.Views;
    using Notificacao = BelriTia.Model.Notificacao;

    public class TipoNotificacaoViewModel : ViewModelBase
    {
        #region Variables
        private ObservableCollection<TipoNotificacao> _notificacoes;
        private bool _noRecords;
        private IPageDialogService pageDialogService;
        #endregion
        #region Properties
        /// <summary>
        /// The setter always raises the change notification, so assigning a new collection in
        /// LoadData makes the bound list rebind.
        /// </summary>
        public ObservableCollection<TipoNotificacao> Notificacoes
        {
            get { return _notificacoes; }
            set
            {
                _notificacoes = value;
                RaisePropertyChanged("Notificacoes");
            }
        }
        public bool NoRecords
        {
            get { return _noRecords; }
            set
            {
                _noRecords = value;
                RaisePropertyChanged("NoRecords");
            }
        }

        #endregion
        #region Methods
        public TipoNotificacaoViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, false)
        {
            TituloNavbar = "Notificações";
            this.pageDialogService = pageDialogService;
        }

        public void AbrirNotificacoes(object commandParameter)
        {
            // The command parameter must be a TipoNotificacao; any other value becomes null
            // through the as cast, and reading Id then throws.
            var parameter = commandParameter as TipoNotificacao;
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("IdTipoNotificacao", parameter.Id);
            NavigationService.NavigateAsync(nameof(Notificacao), navigationParameters, true, animated: true);
        }

        public void ExecuteApagar(object commandParameter)
        {
            var parameter = commandParameter as TipoNotificacao;
            string message = $"Confirma apagar todas as notificações lidas do tipo \"{parameter.Descricao}\"?";

            // ContinueWith can run its callback off the UI thread. The Realm work and the change
            // to the bound collection are therefore sent back to the main thread, because a Realm
            // instance may only be used on the thread that opened it.
            pageDialogService.DisplayAlertAsync("Atenção", message, "OK", "Cancelar").ContinueWith(r =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A faulted or cancelled dialog does nothing; Result is true only when OK was
                    // chosen.
                    if (r.Status == TaskStatus.RanToCompletion)
                    {
                        if (r.Result)
                        {
                            var id = parameter.Id;
                            var notificacoesDoTipo = App.realmDB.All<Notificacao>().Where(x => x.IdTipoNotificacao == id);

                            var notificacoesLidas = notificacoesDoTipo.Where(x => x.DataLeitura != null);

                            // Both counts are taken before deleting, because Realm queries are
                            // live: counted after RemoveRange, the read query would return zero.
                            var totalLidas = notificacoesLidas.Count();
                            var totalDoTipo = notificacoesDoTipo.Count();
                            using (var trans = App.realmDB.BeginWrite())
                            {
                                // Realm only allows removals inside a write transaction; if the
                                // transaction is disposed without Commit, the deletion is rolled
                                // back.
                                App.realmDB.RemoveRange(notificacoesLidas);
                                trans.Commit();
                            }
                            // Only read notifications are removed, so the unread total stays as
                            // it is.
                            // The type's row is removed only when every notification of it was
                            // read. With unread ones left, the row stays and shows the same unread
                            // count.
                            if (totalLidas == totalDoTipo)
                                Notificacoes.Remove(Notificacoes.Where(x => x.Id == id).FirstOrDefault());
                        }
                    }
                });
            });
        }

        public async Task DataBind()
        {
            await ExecuteDownloadNotificacoes();
        }

        public ObservableCollection<TipoNotificacao> LoadData()
        {
            try
            {
                // The notifications are loaded into a list so that GroupBy and the nested queries
                // below run in memory.
                var todasNotificacoes = App.realmDB.All<Notificacao>().OrderByDescending(x => x.DataCriacao).ToList();
                // The global unread count is reset here from the stored notifications.
                App.TotalNotificacoes = todasNotificacoes.Where(x => x.DataLeitura == null).Count();
                // The key includes sender and colour, so a type id stored with two different
                // senders gives two rows. Quantidade and UltimaNotificacao are filtered by id
                // alone, so both rows show the same count and date.
                var tipos = todasNotificacoes
                    .GroupBy(x => new { x.IdTipoNotificacao, x.Remetente, x.CorRemetente })
                    .Select(x => new TipoNotificacao
                    {
                        Id = x.Key.IdTipoNotificacao,
                        Descricao = x.Key.Remetente,
                        CorRemetente = x.Key.CorRemetente,
                        Quantidade = todasNotificacoes.Where(n => n.DataLeitura == null && n.IdTipoNotificacao == x.Key.IdTipoNotificacao).Count(),
                        UltimaNotificacao = todasNotificacoes.Where(n => n.IdTipoNotificacao == x.Key.IdTipoNotificacao)
                                            .OrderByDescending(o => o.DataCriacao)
                                            .Select(s => s.DataCriacao)
                                            .FirstOrDefault()
                    })
                    .OrderByDescending(x => x.ExisteNova)
                    .ThenByDescending(x => x.UltimaNotificacao);

                Notificacoes = new ObservableCollection<TipoNotificacao>(tipos);

                if (App.NotificacaoPageSubscribed)
                {
                    MessagingCenter.Send<Mensagem>(new Mensagem(), "UpdateListaNotificacoes");
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // This runs even after a failed load, so the empty-state flag follows whichever
                // collection is held at that point.
                NoRecords = Notificacoes.Count == 0;
            }
            return Notificacoes;
        }

        #endregion
    }
}

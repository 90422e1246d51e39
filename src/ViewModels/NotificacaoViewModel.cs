/*
 * Lists notifications stored in the local Realm database and marks them read on the server. On
 * navigation, a notification type id is read, and LoadData pages that type's records out of Realm,
 * newest batch first, inserting older batches at the top of the list. When LoadData gets explicit
 * ids instead, it first fetches those notifications from the API, stores any that Realm lacks, and
 * shows them in the order of the ids. Both paths end in MarcarNotificacoesLidas, which lowers the
 * unread badge count, reports the ids to the server and, once the server succeeds, stamps the
 * Realm rows as read. Tapping an item routes to a process, protocol or gazette page, chosen by its
 * type code.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ServiceApi.Interface;
using BelriTia.Views;
using Notificacao = BelriTia.Model.Notificacao;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class NotificacaoViewModel : ViewModelBase
    {
        private ObservableCollection<Notificacao> _notificacoes;

        public ObservableCollection<Notificacao> Notificacoes
        {
            get => _notificacoes;
            set
            {
                _notificacoes = value;
                RaisePropertyChanged(nameof(Notificacoes));
            }
        }

        /// <summary>
        /// Bound to the control that loads older notifications; only the local branch of LoadData
        /// sets it.
        /// </summary>
        private bool _carregarAnterioresVisible;

        public bool CarregarAnterioresVisible
        {
            get
            {
                return _carregarAnterioresVisible;
            }
            set
            {
                _carregarAnterioresVisible = value;
                RaisePropertyChanged(nameof(CarregarAnterioresVisible));
            }
        }

        private bool _noRecords;

        public bool NoRecords
        {
            get
            {
                return _noRecords;
            }
            set
            {
                _noRecords = value;
                RaisePropertyChanged(nameof(NoRecords));
            }
        }

        /// <summary>
        /// Type whose notifications the local branch of LoadData reads; it is set from the
        /// navigation parameter IdTipoNotificacao.
        /// </summary>
        private int idTipoNotificacao;
        public bool EndRecords;
        /// <summary>
        /// Number of newest records the local branch skips before it takes a batch.
        /// </summary>
        public int skip;

        public NotificacaoViewModel(INavigationService navigationService) : base(navigationService, false)
        {
            TituloNavbar = "Notificações";
            ShowBackButton = true;
            ShowSairButton = false;
            VoltarCommand = new Command(async () =>
            {
                await ExecuteVoltar();
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only navigation that carries parameters triggers a load, using the default batch of
            // 20 and no ids, which means the local branch.
            if (parameters.Count > 0)
            {
                parameters.TryGetValue("IdTipoNotificacao", out idTipoNotificacao);
                LoadData();
            }
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Removes a notification from both the shown list and Realm, looking up the stored object
        /// again by the tapped item's id.
        /// </summary>
        public void ExecuteApagar(object commandParameter)
        {
            long id = ((Notificacao)commandParameter).Id;
            Notificacao delete = App.realmDB.All<Notificacao>().Where(x => x.Id == id).FirstOrDefault();
            Notificacoes.Remove(Notificacoes.Where(x => x.Id == delete.Id).FirstOrDefault());
            // The Realm delete runs inside a write transaction, which Realm requires for any
            // change.
            using (var transaction = App.realmDB.BeginWrite())
            {
                App.realmDB.Remove(delete);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Does nothing for a notification without ValorReferencia or with an unknown type code.
        /// Any exception, such as a protocol reference with no '/', is swallowed.
        /// </summary>
        internal void Navegar(Notificacao notificacao)
        {
            try
            {
                if (!string.IsNullOrEmpty(notificacao.ValorReferencia))
                {
                    NavigationParameters navParam = new NavigationParameters();
                    switch (notificacao.CodigoTipoNotificacao)
                    {
                        case "AcompanhamentoProcesso":
                        case "MovimentacaoProcessoInterno":
                        case "MovimentacaoProcesso":
                            // For process notifications the reference is passed on unchanged as
                            // IdProcesso.
                            navParam.Add("IdProcesso", notificacao.ValorReferencia);
                            NavigationService.NavigateAsync(nameof(DetalhesProcesso), navParam);
                            break;

                        case "AcompanhamentoProtocolo":
                        case "MovimentacaoProtocoloInterno":
                        case "MovimentacaoProtocolo":
                            // Protocol references hold the number and the year around a '/'. Ano
                            // keeps only the first four characters after the slash, so for
                            // "15/XXXXYY" Numero is "15" and Ano is "XXXX".
                            string[] valoresProtocolo = notificacao.ValorReferencia.Split('/');
                            navParam.Add("Numero", valoresProtocolo[0]);
                            navParam.Add("Ano", valoresProtocolo[1].Substring(0,4));
                            NavigationService.NavigateAsync(nameof(DetalhesProtocolo), navParam);
                            break;

                        case "DiarioTermoEncontrado":
                            // Gazette notifications pass the reference on under the key that the
                            // gazette page reads as its id.
                            navParam.Add("IdDiarioNotificacao", notificacao.ValorReferencia);
                            NavigationService.NavigateAsync(nameof(NotificacaoDiarioPage), navParam);
                            break;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// With idsNotificacao set, shows exactly those notifications after syncing them from the
        /// API. Without it, pages through the Realm records of idTipoNotificacao, taking maximo
        /// records after skip.
        /// </summary>
        public async void LoadData(int maximo = 20, List<long> idsNotificacao = null)
        {
            try
            {
                if (idsNotificacao != null)
                {
                    IsBusy = true;

                    INotificacao api = Refit.RestService.For<INotificacao>(App.httpClient);
                    // The continuation runs whatever the request's outcome. On failure no records
                    // are inserted, but the list is still built from what Realm already holds.
                    await api.GetListaNotificacoes(idsNotificacao.ToArray()).ContinueWith((r) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            List<Notificacao> resultados = new List<Notificacao>();

                            if (r.Status == TaskStatus.RanToCompletion)
                            {
                                foreach (var item in r.Result)
                                {
                                    // Each server item gets its own write transaction; when the id
                                    // is already stored, the transaction is disposed without
                                    // Commit, so nothing is written.
                                    using (var transaction = App.realmDB.BeginWrite())
                                    {
                                        try
                                        {
                                            // New rows are flagged Sincronizar so that
                                            // MarcarNotificacoesLidas includes them, even when the
                                            // server already sent a read date.
                                            Notificacao objInsert = new Notificacao()
                                            {
                                                CodigoTipoNotificacao = item.CodigoTipoNotificacao,
                                                CorRemetente = item.CorRemetente,
                                                DataCriacao = item.DataCriacao,
                                                DataLeitura = item.DataLeitura,
                                                Id = item.Id,
                                                IdTipoNotificacao = item.IdTipoNotificacao,
                                                Mensagem = item.Mensagem,
                                                Remetente = item.Remetente,
                                                Sincronizar = true,
                                                Titulo = item.Titulo,
                                                ValorReferencia = item.ValorReferencia,
                                            };

                                            // Rows that already exist are kept as they are, so the
                                            // server copy does not overwrite the local read state.
                                            if (!App.realmDB.All<Notificacao>().Any(x => x.Id == item.Id))
                                            {
                                                App.realmDB.Add(objInsert, false);
                                                transaction.Commit();
                                            }
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                            }

                            // Rebuilds the list in the order of idsNotificacao and skips any id
                            // that has no row in Realm.
                            foreach (long id in idsNotificacao)
                            {
                                // If more than one row carries the id, the newest by DataCriacao
                                // is taken.
                                Notificacao obj = App.realmDB.All<Notificacao>().Where(x => x.Id == id).OrderByDescending(x => x.DataCriacao).FirstOrDefault();
                                if (obj != null)
                                {
                                    resultados.Add(obj);
                                }
                            }

                            // A new collection replaces the old one, so this branch never merges
                            // with what was shown before.
                            Notificacoes = new ObservableCollection<Notificacao>(resultados);
                            NoRecords = Notificacoes.Count == 0;
                            MarcarNotificacoesLidas();
                            IsBusy = false;
                        });
                    });
                }
                else
                {
                    // Realm results are ordered newest first and copied to a list, then sorted
                    // again in memory before Skip and Take pick the window. With skip 20 and
                    // maximo 20, this gives the 21st to 40th newest records.
                    List<Notificacao> novosResultados = App.realmDB.All<Notificacao>().Where(x => x.IdTipoNotificacao == idTipoNotificacao)
                                                                                 .OrderByDescending(x => x.DataCriacao).ToList()
                                                                                 .OrderByDescending(x => x.DataCriacao)
                                                                                 .Skip(skip)
                                                                                 .Take(maximo)
                                                                                 .ToList();


                    if (Notificacoes == null)
                    {
                        // The first batch is shown oldest first, which leaves the newest
                        // notification at the end of the list.
                        Notificacoes = new ObservableCollection<Notificacao>(novosResultados.OrderBy(x => x.DataCriacao));
                    }
                    else
                    {
                        // Later batches are read newest first and each item is inserted at index
                        // 0. Dates 5, 4, 3 therefore end up as 3, 4, 5 ahead of the existing
                        // items, so the whole list stays oldest first.
                        foreach (Notificacao x in novosResultados)
                        {
                            Notificacoes.Insert(0, x);
                        }

                    }

                    // Shown while older stored notifications of the type remain beyond this batch.
                    CarregarAnterioresVisible = App.realmDB.All<Notificacao>().Count(x => x.IdTipoNotificacao == idTipoNotificacao) > skip + novosResultados.Count;

                    // The ids branch marks its list as read once the server has answered.
                    MarcarNotificacoesLidas();
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                // In the ids branch this is set again once the server has answered.
                NoRecords = (Notificacoes == null || Notificacoes.Count == 0);
            }
        }

        /// <summary>
        /// Selects the shown items that are unread or flagged Sincronizar and sends their ids to
        /// the server in the background; the method returns before the request finishes.
        /// </summary>
        public void MarcarNotificacoesLidas()
        {
            try
            {
                if (Notificacoes == null || Notificacoes.Count == 0)
                    return;

                // Items that are already read but still flagged are sent again; they do not lower
                // the badge count below.
                List<Notificacao> lista = Notificacoes.Where(x => !x.DataLeitura.HasValue || x.Sincronizar).ToList();

                if (lista.Count == 0)
                    return;

                List<long> idsNotificacao = lista.Select(x => x.Id).ToList();

                if (idsNotificacao.Count > 0)
                {
                    // The badge count is lowered by the unread ones before the server confirms; a
                    // failed request does not restore it.
                    App.TotalNotificacoes -= lista.Count(x => !x.DataLeitura.HasValue);
                    Task.Run(async () =>
                    {
                        // Realm is written only after a completed request; otherwise the rows keep
                        // their state and are selected again on the next call.
                        await Refit.RestService.For<INotificacao>(App.httpClient).SetNotificacaoLida(idsNotificacao.ToArray()).ContinueWith((r) =>
                        {
                            if (r.Status == TaskStatus.RanToCompletion)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // One write transaction on the main thread stamps every id
                                    // that is still stored.
                                    using (var transaction = App.realmDB.BeginWrite())
                                    {
                                        foreach (long id in idsNotificacao)
                                        {
                                            // An id deleted from Realm while the request ran is
                                            // skipped.
                                            Notificacao objUpdate = App.realmDB.All<Notificacao>().Where(x => x.Id == id).FirstOrDefault();
                                            if (objUpdate == null)
                                                continue;
                                            // Clearing Sincronizar and setting DataLeitura to the
                                            // local time drops the row from the next call's
                                            // selection.
                                            objUpdate.Sincronizar = false;
                                            objUpdate.DataLeitura = DateTimeOffset.Now;
                                            App.realmDB.Add(objUpdate, true);
                                        }
                                        if (idsNotificacao.Count > 0)
                                        {
                                            transaction.Commit();
                                        }
                                    }
                                });
                            }
                        });
                    });
                }
            }
            catch
            {

            }
        }
    }
}

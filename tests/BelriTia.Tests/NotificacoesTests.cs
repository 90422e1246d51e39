/*
 * Covers the notification central on the third tab. The tests check downloaded notifications
 * grouped by sender with counts, the tab badge, marking a type read when it is opened, deleting
 * the read ones, loading older items and opening a list from push intent keys. Each test compares
 * up to three copies of the same notifications: the fake server's JSON under
 * Servidor.Estado.Dados, the local Realm database in App.realmDB and the view models' collections.
 * Server-side changes are made by editing that JSON directly. The app is then made to pick them up
 * with DataBind or by navigating.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Aparelho;
using BelriTia.Helpers;
using BelriTia.ViewModels;
using BelriTia.Views;
using Plugin.Badge.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using NotificacaoRealm = BelriTia.Model.Notificacao;

namespace BelriTia.Tests
{
    [Collection("App")]
    public class NotificacoesTests : Aplicativo
    {
        /// <summary>Logs the staff member in (three unread notifications, one read) and opens the tab.</summary>
        private async Task<TipoNotificacaoViewModel> Central()
        {
            await Entrar(CpfServidor, SenhaServidor);
            await Telefone.Executar(() => Abas.CurrentPage = Abas.Children[2]);
            var central = await Tela<TipoNotificacaoPage, TipoNotificacaoViewModel>();
            // Both conditions must hold at once: 4 records in Realm and 3 groups in the central.
            // Notificacoes can still be null before the view model loads, so it is read with ?.
            await Telefone.Aguardar(() => App.realmDB.All<NotificacaoRealm>().Count() == 4 && central.Notificacoes?.Count == 3);
            return central;
        }

        /// <summary>
        /// Reads the badge text on the third tab's page. Tests compare it as a string with the
        /// unread count, such as "3".
        /// </summary>
        private static Task<string> Badge() => Telefone.Executar(() => TabBadge.GetBadgeText(Abas.Children[2]));

        /// <summary>
        /// Usuarios index 1 is the staff user logged in by Central. Items added here are what the
        /// fake server serves on the next download.
        /// </summary>
        private JsonArray NotificacoesNoServidor => Servidor.Estado.Dados["Usuarios"][1]["Notificacoes"].AsArray();

        /// <summary>
        /// Builds an unread notification of type 1, the type the central groups under Processos,
        /// with the given id and creation date. A null DataLeitura marks it unread.
        /// </summary>
        private static JsonObject Nova(long id, string data) => new JsonObject
        {
            ["Id"] = id, ["IdTipoNotificacao"] = 1, ["CodigoTipoNotificacao"] = "AcompanhamentoProcesso", ["Remetente"] = "Processos",
            ["CorRemetente"] = "#112B54", ["Titulo"] = "Processo movimentado", ["Mensagem"] = "Nova", ["ValorReferencia"] = "1",
            ["DataCriacao"] = data, ["DataLeitura"] = null
        };

        [Fact]
        public async Task J23_notificacoes_baixadas_agrupadas_por_remetente_com_badge()
        {
            var central = await Central();
            var grupos = await Telefone.Executar(() => central.Notificacoes.ToDictionary(x => x.Descricao, x => x.Quantidade));
            Assert.Equal(1, grupos["Processos"]);
            Assert.Equal(1, grupos["Protocolos"]);
            Assert.Equal(1, grupos["Diário Oficial"]);
            await Telefone.Aguardar(() => TabBadge.GetBadgeText(Abas.Children[2]) == "3");

            // Two new type-1 items are added: id 25 and id 26, with id 26 dated earlier. After
            // DataBind, Realm must hold exactly ids 21 to 25, so id 26 is not stored. The
            // Processos count goes from 1 to 2 and the badge from 3 to 4.
            NotificacoesNoServidor.Add(Nova(25, "2026-12-10T10:00:00-03:00"));
            NotificacoesNoServidor.Add(Nova(26, "2026-11-20T10:00:00-03:00"));
            await Telefone.Executar(() => central.DataBind());
            await Telefone.Aguardar(() => App.realmDB.All<NotificacaoRealm>().Count() == 5);
            // The pause after the count reaches 5 gives any further record time to arrive, so the
            // id list next shows that no sixth one was stored.
            await Task.Delay(300);
            var ids = await Telefone.Executar(() => App.realmDB.All<NotificacaoRealm>().Select(x => x.Id).OrderBy(x => x).ToList());
            Assert.Equal(new long[] { 21, 22, 23, 24, 25 }, ids);
            await Telefone.Aguardar(() => central.Notificacoes.Single(x => x.Descricao == "Processos").Quantidade == 2);
            await Telefone.Aguardar(() => TabBadge.GetBadgeText(Abas.Children[2]) == "4");
        }

        [Fact]
        public async Task J24_J26_abrir_um_tipo_marca_como_lidas_e_leva_ao_assunto()
        {
            var central = await Central();
            // Position of the Processos group in the central's list, used as the row to tap.
            var grupo = await Telefone.Executar(() => central.Notificacoes.ToList().FindIndex(x => x.Descricao == "Processos"));
            await TocarItem(grupo);
            var lista = await Tela<Notificacao, NotificacaoViewModel>();
            await Telefone.Aguardar(() => lista.Notificacoes?.Count == 2);
            // Opening the group must mark every type-1 notification read both on the server and in
            // Realm, where each must also end with Sincronizar false.
            await Telefone.Aguardar(() => NotificacoesNoServidor.All(x => (long)x["IdTipoNotificacao"] != 1 || x["DataLeitura"] != null));
            await Telefone.Aguardar(() => App.realmDB.All<NotificacaoRealm>().Where(x => x.IdTipoNotificacao == 1).ToList().All(x => x.DataLeitura != null && !x.Sincronizar));
            // Notification 21 points to case 1, whose details page opens.
            await TocarItem(await Telefone.Executar(() => lista.Notificacoes.ToList().FindIndex(x => x.Id == 21)));
            var processo = await Tela<DetalhesProcesso, DetalhesProcessoViewModel>();
            await Telefone.Aguardar(() => processo.Processo?.IdProcesso == 1);
            await Voltar();
            await Voltar();
            // Two Voltar calls return to the central. With the Processos group read, the badge
            // drops from 3 to 2.
            await Telefone.Aguardar(() => TabBadge.GetBadgeText(Abas.Children[2]) == "2");

            // The Protocolos and Diário Oficial groups each hold one item at row 0. They open
            // protocol 1001 and an edition page whose HTML mentions edition 512.
            await TocarItem(await Telefone.Executar(() => central.Notificacoes.ToList().FindIndex(x => x.Descricao == "Protocolos")));
            await Tela<Notificacao, NotificacaoViewModel>();
            await TocarItem(0);
            var protocolo = await Tela<DetalhesProtocolo, DetalhesProtocoloViewModel>();
            await Telefone.Aguardar(() => protocolo.Protocolo?.Id == 1001);
            await Voltar();
            await Voltar();

            await TocarItem(await Telefone.Executar(() => central.Notificacoes.ToList().FindIndex(x => x.Descricao == "Diário Oficial")));
            await Tela<Notificacao, NotificacaoViewModel>();
            await TocarItem(0);
            var diario = await Tela<NotificacaoDiarioPage, NotificacaoDiarioViewModel>();
            await Telefone.Aguardar(() => diario.ConteudoHtml?.Html?.Contains("Edição 512") == true);
            await Voltar();
            await Voltar();

            // 25 notifications of one type: the newest 20, then the older ones at the top.
            await Sair();
            // This second user's server data holds 25 notifications of one type, ids 301 to 325.
            await Entrar("275.318.460-71", "Leitor@2024");
            await Telefone.Executar(() => Abas.CurrentPage = Abas.Children[2]);
            await Tela<TipoNotificacaoPage, TipoNotificacaoViewModel>();
            // A single group is expected, so row 0 is tapped.
            await Telefone.Aguardar(() => Lista().ItemsSource?.Cast<object>().Count() == 1);
            await TocarItem(0);
            var anteriores = await Tela<Notificacao, NotificacaoViewModel>();
            // Carregar casts the list's Header to Button on every call. That button loads the
            // older notifications.
            Button Carregar() => (Button)Lista().Header;
            await Telefone.Aguardar(() => anteriores.Notificacoes?.Count == 20 && Carregar().IsVisible);
            // The first page holds 20 items and starts at id 306, so the 5 oldest, 301 to 305, are
            // not yet loaded.
            Assert.Equal(306, await Telefone.Executar(() => anteriores.Notificacoes[0].Id));
            var leitor = Servidor.Estado.Dados["Usuarios"][2]["Notificacoes"].AsArray();
            // Only the 20 shown items are marked read on the server, which leaves 5 unread.
            await Telefone.Aguardar(() => leitor.Count(x => x["DataLeitura"] == null) == 5);

            // SendClicked raises the button's Clicked path as a platform tap would.
            await Telefone.Executar(() => ((IButtonController)Carregar()).SendClicked());
            await Telefone.Aguardar(() => anteriores.Notificacoes.Count == 25);
            // After loading, the 5 older items come first, so the full list reads 301 to 325
            // ascending. The button then hides, and all 25 items are read on the server.
            Assert.Equal(Enumerable.Range(301, 25).Select(x => (long)x), await Telefone.Executar(() => anteriores.Notificacoes.Select(x => x.Id).ToList()));
            Assert.False(await Telefone.Executar(() => Carregar().IsVisible));
            await Telefone.Aguardar(() => leitor.All(x => x["DataLeitura"] != null));
        }

        [Fact]
        public async Task J25_apagar_as_lidas_de_um_tipo()
        {
            var central = await Central();
            var indice = await Telefone.Executar(() => central.Notificacoes.ToList().FindIndex(x => x.Descricao == "Processos"));
            // Finds the context action with text Apagar on the cell at the Processos group's
            // index, through the list's templated items.
            MenuItem Apagar() => ((ITemplatedItemsView<Cell>)Lista()).TemplatedItems[indice].ContextActions.Single(x => x.Text == "Apagar");

            // Queues the answer for the confirmation dialog. Cancelar must leave all 4 Realm
            // records in place.
            Telefone.Toques.Enqueue("Cancelar");
            await Telefone.Executar(() => ((IMenuItemController)Apagar()).Activate());
            await Dialogo("Confirma apagar todas as notificações lidas do tipo \"Processos\"?");
            // The pause gives a deletion, had one started, time to happen before the count is
            // checked.
            await Task.Delay(200);
            Assert.Equal(4, await Telefone.Executar(() => App.realmDB.All<NotificacaoRealm>().Count()));

            // With OK, only the read Processos notification, id 22, is deleted, which leaves 3
            // records. The badge stays at 3 because the unread items remain.
            Telefone.Toques.Enqueue("OK");
            await Telefone.Executar(() => ((IMenuItemController)Apagar()).Activate());
            await Telefone.Aguardar(() => App.realmDB.All<NotificacaoRealm>().Count() == 3);
            Assert.Equal("3", await Badge());
            Assert.DoesNotContain(await Telefone.Executar(() => App.realmDB.All<NotificacaoRealm>().Select(x => x.Id).ToList()), x => x == 22);
        }

        [Fact]
        public async Task J27_aberta_por_um_push()
        {
            await Central();
            await Telefone.Executar(() =>
            {
                // Adds two tipo_notificacao intent keys, values 23 and 24, as opened pushes would
                // carry them. Opening the central from the side menu must then show a list of
                // exactly notifications 23 and 24, in that order.
                Settings.AndroidIntentKeys.Add(new System.Collections.Generic.KeyValuePair<string, string>("tipo_notificacao", "23"));
                Settings.AndroidIntentKeys.Add(new System.Collections.Generic.KeyValuePair<string, string>("tipo_notificacao", "24"));
                App.menuLateralViewModel.AbrirCentralNotificacoes();
            });
            var lista = await Tela<Notificacao, NotificacaoViewModel>();
            await Telefone.Aguardar(() => lista.Notificacoes?.Count == 2 && !lista.NoRecords);
            Assert.Equal(new long[] { 23, 24 }, await Telefone.Executar(() => lista.Notificacoes.Select(x => x.Id).ToList()));
            // Those two become read on the server. That leaves App.TotalNotificacoes at 1 of the
            // initial 3 unread, records both push ids as cancelled and empties the intent keys.
            await Telefone.Aguardar(() => NotificacoesNoServidor.Where(x => (long)x["Id"] >= 23).All(x => x["DataLeitura"] != null));
            await Task.Delay(200);
            Assert.Equal(1, await Telefone.Executar(() => App.TotalNotificacoes));
            Assert.Contains(23L, Telefone.PushesCancelados);
            Assert.Contains(24L, Telefone.PushesCancelados);
            Assert.Empty(Settings.AndroidIntentKeys);
        }
    }
}

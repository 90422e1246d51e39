using System;
using System.Linq;
using System.Threading.Tasks;
using Aparelho;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ViewModels;
using BelriTia.Views;
using Plugin.Calendars;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace BelriTia.Tests
{
    [Collection("App")]
    public class ConteudoTests : Aplicativo
    {
        /// <summary>
        /// The command is read from the home view model on the app's side, run, and then the test
        /// waits for the page it should open.
        /// </summary>
        private static async Task<TViewModel> Tocar<TPagina, TViewModel>(Func<TelaInicialViewModel, Command> botao) where TPagina : Page
        {
            await Executar(await Telefone.Executar(() => botao(App.telaInicialViewModel)));
            return await Tela<TPagina, TViewModel>();
        }

        [Fact]
        public async Task J28_noticias_paginadas_e_detalhe()
        {
            var noticias = await Tocar<NoticiaPage, NoticiaViewModel>(x => x.TapNoticiasCommand);
            // The first request brings 20 news items. Scrolling to the last row asks for the next
            // page, which brings 5 more, making 25.
            await Telefone.Aguardar(() => noticias.Noticias.Count == 20 && noticias.IsNotBusy);
            await RolarAteOFim();
            await Telefone.Aguardar(() => noticias.Noticias.Count == 25);

            // Row 24 is the 25th item, so its detail must hold the text of news item 25.
            await TocarItem(24);
            var detalhe = await Tela<DetalhesNoticiaPage, DetalhesNoticiaViewModel>();
            await Telefone.Aguardar(() => detalhe.ConteudoHtml?.Html?.Contains("Texto completo da notícia 25") == true);
            await Voltar();
            // Two Voltar calls leave the detail page and then the list, back on the home screen.
            await Voltar();

            await Servidor.App.StopAsync();
            noticias = await Tocar<NoticiaPage, NoticiaViewModel>(x => x.TapNoticiasCommand);
            // With the server stopped, opening the list again shows the no-connection state
            // instead of the items.
            await Telefone.Aguardar(() => noticias.SemConexao);
            Assert.Contains("Verifique sua conexão", noticias.MsgSemConexao);
        }

        [Fact]
        public async Task J29_sessoes_ao_vivo_lista_e_opcoes()
        {
            var sessoes = await Tocar<SessoesPage, SessoesViewModel>(x => x.TapSessoesCommand);
            // The first page of 20 holds the live session and 19 past ones; paging goes on.
            await Telefone.Aguardar(() => sessoes.Sessoes.Count == 19 && sessoes.ExibeSessaoAovivo);
            Assert.True(sessoes.SessaoAoVivo.AoVivo);
            await RolarAteOFim();
            // The second page adds 5 more past sessions, making 24.
            await Telefone.Aguardar(() => sessoes.Sessoes.Count == 24);

            // A virtual session without ExisteSessao offers only its virtual agenda and Cancelar.
            var soPautaVirtual = await Telefone.Executar(() => sessoes.Sessoes.ToList().FindIndex(x => x.Virtual && !x.ExisteSessao));
            await TocarItem(soPautaVirtual);
            Assert.Equal(new[] { "PAUTA DA SESSÃO VIRTUAL", "Cancelar" }, (await Dialogo(sessoes.Sessoes[soPautaVirtual].Descricao)).Botoes);

            var virtual5 = await Telefone.Executar(() => sessoes.Sessoes.ToList().FindIndex(x => x.Virtual && x.VideoId != null));
            Telefone.Toques.Enqueue("PAUTA DA SESSÃO VIRTUAL");
            await TocarItem(virtual5);
            var opcoes = await Dialogo(sessoes.Sessoes[virtual5].Descricao);
            Assert.Equal(new[] { "PAUTA DA SESSÃO VIRTUAL", "PAUTA", "DELIBERAÇÕES", "ASSISTIR À SESSÃO", "ATA DA SESSÃO", "Cancelar" }, opcoes.Botoes);
            await Telefone.Aguardar(() => Xamarin.Essentials.Launcher.Abertos.Any(x => x.ToString().Contains("sessoes-virtuais/5")));

            // The live session's own command asks first, and the queued answer leads to
            // SessaoAoVivoPage, whose HTML must hold the video id.
            Telefone.Toques.Enqueue("ASSISTIR À SESSÃO AO VIVO");
            await Telefone.Executar(() => sessoes.SessaoAoVivoCommand.Execute(sessoes.SessaoAoVivo));
            var video = await Tela<SessaoAoVivoPage, SessaoAoVivoViewModel>();
            Assert.Contains("aovivo01", ((HtmlWebViewSource)video.Conteudo).Html);
        }

        [Fact]
        public async Task J30_escola_de_contas_categorias_cursos_e_link()
        {
            var categorias = await Tocar<CursoCategoriaPage, CursoCategoriaViewModel>(x => x.TapCursosCommand);
            await Telefone.Aguardar(() => categorias.Categorias?.Count == 3);
            await TocarItem(0);
            var cursos = await Tela<CursoPage, CursoViewModel>();
            await Telefone.Aguardar(() => cursos.Cursos?.Count == 2);
            // The start date is shown as "Início: " followed by the day, month and year.
            Assert.Equal("Início: 01/02/2027", cursos.Cursos[0].StrStartDate);
            await TocarItem(1);
            // Tapping the second course opens its page link outside the app, seen in
            // Telefone.LinksAbertos.
            await Telefone.Aguardar(() => Telefone.LinksAbertos.Any(x => x.ToString() == "https://www.orgao.example/escola/cursos/2"));
        }

        [Fact]
        public async Task J31_J39_calendario_de_obrigacoes_leva_o_evento_ao_aparelho()
        {
            var calendario = await Tocar<EventoCalendarioPage, EventoCalendarioViewModel>(x => x.TapCalendarioCommand);
            await Telefone.Aguardar(() => calendario.EventoCalendario.Count == 4 && calendario.IsNotBusy);
            var separadores = await Telefone.Executar(() => Enumerable.Range(0, 4)
                .Select(i => ((ViewCell)((ITemplatedItemsView<Cell>)Lista()).TemplatedItems[i]).View.FindByName<Frame>("Separador").IsVisible).ToList());
            // Four events give separators visible on the first three and hidden on the last.
            Assert.Equal(new[] { true, true, true, false }, separadores);
            // A recycled cell bound to the last event hides the header it showed.
            Assert.False(await Telefone.Executar(() =>
            {
                var celula = (ViewCell)((ITemplatedItemsView<Cell>)Lista()).TemplatedItems[0];
                celula.BindingContext = calendario.EventoCalendario[3];
                var visivel = celula.View.FindByName<Frame>("Separador").IsVisible;
                // The cell is bound back to the first event so that the taps that follow act on
                // the list as it was.
                celula.BindingContext = calendario.EventoCalendario[0];
                return visivel;
            }));

            Telefone.Toques.Enqueue("Agenda");
            await TocarItem(1);
            await Dialogo("O evento foi adicionado com sucesso");
            var evento = Assert.Single(CrossCalendars.Current.Calendarios[0].Eventos);
            Assert.Equal("Remessa do balancete mensal", evento.Name);
            Assert.Equal(new DateTime(2027, 2, 15, 18, 0, 0), evento.End);

            // With calendar permission denied, the tap leads to ErroPage, and returning from it
            // must leave the four events loaded.
            CrossPermissions.Current.Respostas[Permission.Calendar] = PermissionStatus.Denied;
            try
            {
                await TocarItem(0);
                var erro = await Tela<ErroPage, ErroViewModel>();
                Assert.StartsWith("As permissões necessárias não foram concedidas", erro.Mensagem);
                await Executar(erro.VoltarCommand);
                await Tela<EventoCalendarioPage, EventoCalendarioViewModel>();
                await Telefone.Aguardar(() => calendario.IsNotBusy);
                Assert.Equal(4, await Telefone.Executar(() => calendario.EventoCalendario.Count));
            }
            finally
            {
                CrossPermissions.Current.Respostas.Clear();
                CrossCalendars.Current.Calendarios[0].Eventos.Clear();
            }
        }

        [Fact]
        public async Task J31_calendarios_do_servidor_pela_selecao()
        {
            await Entrar(CpfServidor, SenhaServidor);
            // For the logged-in server user, tab index 1 holds the home screen, whose calendar
            // entry opens a selection page instead of the events.
            await Telefone.Executar(() => Abas.CurrentPage = Abas.Children[1]);
            var selecao = await Tocar<SelecaoCalendarioPage, SelecaoCalendarioViewModel>(x => x.TapCalendarioCommand);
            await Executar(selecao.CalendarioServidorCommand);
            var calendario = await Tela<EventoCalendarioPage, EventoCalendarioViewModel>();
            await Telefone.Aguardar(() => calendario.EventoCalendario.Count == 2);
            // The server user's calendar has two events and its own title.
            Assert.Equal("Calendário do servidor", calendario.TituloNavbar);
        }

        [Fact]
        public async Task J32_J39_autenticidade_de_documento_pelo_qr_code()
        {
            var menu = await Telefone.Executar(() => App.menuLateralViewModel);
            await Telefone.Executar(() => Abas.CurrentPage = Abas.Children[0]);
            var item = menu.MenuLateral.Single(x => x.Nome == "Autenticidade de documentos");

            Telefone.CodigoNaCamera = "https://www.orgao.example/autenticidade?codigo=ABC123";
            await Telefone.Executar(() => menu.SelecionarItem(item));
            var documento = await Tela<AutenticidadeDocumentoPage, AutenticidadeDocumentoViewModel>();
            await Telefone.Aguardar(() => documento.Sucesso);
            Assert.Equal("ABC123", documento.Codigo);
            Assert.Equal("Certidão 00123/2024", documento.NumeroCompleto);
            Assert.True(documento.ExibeCertidaoNegativa);
            Assert.False(documento.ExibeCertidaoRegularidade);
            // The signatures come as key-value pairs; only the keys, the signers' names, are
            // compared.
            Assert.Equal(new[] { "Antônio Mendes", "Luíza Carvalho" }, documento.Assinaturas.Select(x => x.Key));
            await Voltar();

            // An unknown code shows NoRecords and the server's message instead of a document.
            Telefone.CodigoNaCamera = "NAOEXISTE";
            await Telefone.Executar(() => menu.SelecionarItem(item));
            documento = await Tela<AutenticidadeDocumentoPage, AutenticidadeDocumentoViewModel>();
            await Telefone.Aguardar(() => documento.NoRecords);
            Assert.Equal("Código de autenticidade não encontrado.", documento.Mensagem);
            await Voltar();

            // A third scan, with no new code set, shows the page and then returns to the side
            // menu.
            await Telefone.Executar(() => menu.SelecionarItem(item));
            await Tela<AutenticidadeDocumentoPage, AutenticidadeDocumentoViewModel>();
            await Tela<MenuLateralPage, MenuLateralViewModel>();

            // With camera permission denied, the menu item leads to ErroPage. The finally block
            // clears the answer for the tests that follow.
            CrossPermissions.Current.Respostas[Permission.Camera] = PermissionStatus.Denied;
            try
            {
                await Telefone.Executar(() => menu.SelecionarItem(item));
                var erro = await Tela<ErroPage, ErroViewModel>();
                Assert.Equal("ErroPage", erro.Titulo);
            }
            finally
            {
                CrossPermissions.Current.Respostas.Clear();
            }
        }
    }
}

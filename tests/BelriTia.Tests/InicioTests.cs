/*
 * Checks app start-up and navigation: the tab titles and first page, that each side-menu entry and
 * each home-screen button opens the expected page and view model, and the menu extras for document
 * authentication and the hidden settings entry. Each step runs app code through Telefone.Executar,
 * waits with Telefone.Aguardar for the current page to match, and calls Voltar before the next
 * entry, so every entry is tried from the same starting page. The App collection attribute puts
 * these tests in one xUnit collection, so they do not run in parallel with other tests of that
 * collection.
 */
using System.Linq;
using System.Threading.Tasks;
using Aparelho;
using BelriTia.Helpers;
using BelriTia.ViewModels;
using BelriTia.Views;
using Plugin.Permissions;
using Xamarin.Forms;
using Xunit;

namespace BelriTia.Tests
{
    [Collection("App")]
    public class InicioTests : Aplicativo
    {
        [Fact]
        public async Task J01_o_app_abre_com_as_abas_e_a_tela_inicial()
        {
            // Reads the tab titles in order. The expected order Menu, Início, Login makes index 0
            // the menu tab and index 1 the home tab, as the later tests use them.
            var abas = await Telefone.Executar(() => Abas.Children.Select(x => x.Title).ToList());
            Assert.Equal(new[] { "Menu", "Início", "Login" }, abas);
            Assert.IsType<TelaInicial>(await Telefone.PaginaAtual());
            Assert.IsType<TelaInicialViewModel>(await Telefone.Executar(() => PaginaAtualSincrona().BindingContext));
        }

        [Fact]
        public async Task J33_cada_item_do_menu_abre_a_sua_pagina()
        {
            var menu = await Telefone.Executar(() => App.menuLateralViewModel);
            // Selects the Menu tab before the side menu's view model is driven.
            await Telefone.Executar(() => Abas.CurrentPage = Abas.Children[0]);
            // Each tuple pairs a menu label with the page type and view-model type it must open.
            // The label is matched exactly against Nome, and Single throws if a label is missing
            // or appears twice.
            var esperadas = new (string Item, System.Type Pagina, System.Type ViewModel)[]
            {
                ("Painel de Controle", typeof(CidadesWebviewPage), typeof(CidadesWebviewViewModel)),
                ("Escola de Contas", typeof(CursoCategoriaPage), typeof(CursoCategoriaViewModel)),
                ("Ouvidoria - Conta pra gente", typeof(OuvidoriaWebviewPage), typeof(OuvidoriaWebviewViewModel)),
                ("Notícias", typeof(NoticiaPage), typeof(NoticiaViewModel)),
                ("Processos e protocolos", typeof(ConsultaPage), typeof(ConsultaViewModel)),
                ("Sessões", typeof(SessoesPage), typeof(SessoesViewModel)),
                ("Calendário de obrigações", typeof(EventoCalendarioPage), typeof(EventoCalendarioViewModel)),
                ("Diário Oficial de Contas", typeof(WebviewPage), typeof(WebviewViewModel)),
                ("Contato", typeof(ContatoPage), typeof(ContatoViewModel)),
                ("Sobre", typeof(SobrePage), typeof(SobreViewModel)),
            };
            foreach (var (item, pagina, viewModel) in esperadas)
            {
                await Telefone.Executar(() => menu.SelecionarItem(menu.MenuLateral.Single(x => x.Nome == item)));
                // Waits for the page type to match before its BindingContext is checked, so the
                // view-model assertion runs against the new page.
                await Telefone.Aguardar(() => PaginaAtualSincrona().GetType() == pagina);
                Assert.IsType(viewModel, await Telefone.Executar(() => PaginaAtualSincrona().BindingContext));
                // Going back after each entry lets the next one start from the same page.
                await Voltar();
            }

            // Sets the code the simulated camera returns before the authentication page opens.
            // That page is then checked only for its page and view-model types.
            Telefone.CodigoNaCamera = "https://www.orgao.example/autenticidade?codigo=ABC123";
            await Telefone.Executar(() => menu.SelecionarItem(menu.MenuLateral.Single(x => x.Nome == "Autenticidade de documentos")));
            await Tela<AutenticidadeDocumentoPage, AutenticidadeDocumentoViewModel>();

            // Ten runs of TapChangeApiUrlCommand must add a Configurações entry to the side menu
            // that targets ConfiguracaoDsnvPage.
            for (int i = 0; i < 10; i++)
                await Telefone.Executar(() => menu.TapChangeApiUrlCommand.Execute(null));
            Assert.Contains(await Telefone.Executar(() => menu.MenuLateral.ToList()), x => x.Nome == "Configurações" && x.TargetType == typeof(ConfiguracaoDsnvPage));
        }

        [Fact]
        public async Task J34_cada_botao_da_tela_inicial_abre_a_sua_pagina()
        {
            var inicio = await Telefone.Executar(() => App.telaInicialViewModel);
            // Each home-screen command is paired with the page type it opens.
            var esperadas = new (Command Botao, System.Type Pagina)[]
            {
                (inicio.TapProcessoProtocoloCommand, typeof(ConsultaPage)),
                (inicio.TapNoticiasCommand, typeof(NoticiaPage)),
                (inicio.TapSessoesCommand, typeof(SessoesPage)),
                (inicio.TapDiarioCommand, typeof(WebviewPage)),
                (inicio.TapCursosCommand, typeof(CursoCategoriaPage)),
                (inicio.TapCalendarioCommand, typeof(EventoCalendarioPage)),
                (inicio.TapOuvidoriaCommand, typeof(OuvidoriaWebviewPage)),
                (inicio.TapCidadesCommand, typeof(CidadesWebviewPage)),
            };
            foreach (var (botao, pagina) in esperadas)
            {
                await Executar(botao);
                await Telefone.Aguardar(() => PaginaAtualSincrona().GetType() == pagina);
                await Voltar();
                // Waits to be back on TelaInicial, so the next command starts from the home page.
                await Telefone.Aguardar(() => PaginaAtualSincrona() is TelaInicial);
            }

            // After the staff login, the calendar button opens SelecaoCalendarioPage instead of
            // EventoCalendarioPage, and the button title reads CALENDÁRIOS.
            await Entrar(CpfServidor, SenhaServidor);
            await Telefone.Executar(() => Abas.CurrentPage = Abas.Children[1]);
            await Executar(inicio.TapCalendarioCommand);
            await Telefone.Aguardar(() => PaginaAtualSincrona() is SelecaoCalendarioPage);
            Assert.Equal("CALENDÁRIOS", await Telefone.Executar(() => inicio.TituloBotaoCalendario));
        }
    }
}

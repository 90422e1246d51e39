/*
 * Drives the running app end to end through the side menu, with actions and reads wrapped in
 * Telefone.Executar and waits done by polling with Telefone.Aguardar. Menu switches to the first
 * tab and returns the side menu view model; Selecionar picks an entry by name; Tela waits for a
 * page and view model pair. The tests check the URLs of web pages, the links and map the device
 * opens, the version shown, and endpoint switching. The "App" collection makes xUnit run these
 * tests one after another instead of in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Aparelho;
using BelriTia.Model;
using BelriTia.ServiceApi;
using BelriTia.ViewModels;
using BelriTia.Views;
using Xamarin.Forms;
using Xunit;

namespace BelriTia.Tests
{
    [Collection("App")]
    public class SistemaTests : Aplicativo
    {
        /// <summary>
        /// Switching to the first tab first makes the side menu the current page before its view
        /// model is awaited.
        /// </summary>
        private async Task<MenuLateralViewModel> Menu()
        {
            await Telefone.Executar(() => Abas.CurrentPage = Abas.Children[0]);
            return await Tela<MenuLateralPage, MenuLateralViewModel>();
        }

        /// <summary>
        /// Single throws when the entry name is missing or repeated, so a renamed menu item fails
        /// here.
        /// </summary>
        private static Task Selecionar(MenuLateralViewModel menu, string item) =>
            Telefone.Executar(() => menu.SelecionarItem(menu.MenuLateral.Single(x => x.Nome == item)));

        [Fact]
        public async Task J35_paginas_web_e_link_externo()
        {
            var menu = await Menu();
            await Selecionar(menu, "Painel de Controle");
            var painel = await Tela<CidadesWebviewPage, CidadesWebviewViewModel>();
            Assert.Equal("https://cidades.painel.example", painel.Conteudo.Url);
            await Voltar();

            await Selecionar(menu, "Ouvidoria - Conta pra gente");
            var ouvidoria = await Tela<OuvidoriaWebviewPage, OuvidoriaWebviewViewModel>();
            Assert.StartsWith("https://servicos.tribunal.example/Publica/Ouvidoria", ouvidoria.Conteudo.Url);
            await Voltar();

            await Selecionar(menu, "Diário Oficial de Contas");
            var diario = await Tela<WebviewPage, WebviewViewModel>();
            Assert.Equal("Diário Oficial de Contas", diario.TituloNavbar);
            Assert.True(diario.ShowExternalLinkButton);
            // Opening a link is seen only through Telefone.LinksAbertos, so the test polls for the
            // expected URI.
            await Executar(diario.ExternalLinkCommand);
            await Telefone.Aguardar(() => Telefone.LinksAbertos.Any(x => x.ToString() == "https://diario.example/"));
            await Voltar();

            await Executar(await Telefone.Executar(() => App.telaInicialViewModel.TapProcessoProtocoloCommand));
            await Tela<ConsultaPage, ConsultaViewModel>();
            // The view model is read from the current page's BindingContext so its fields can be
            // set before searching.
            var consulta = await Telefone.Executar(() => (ConsultaViewModel)PaginaAtualSincrona().BindingContext);
            await Telefone.Executar(() => { consulta.Numero = "1001"; consulta.Ano = "2024"; });
            await Executar(consulta.PesquisarCommand);
            var processo = await Tela<DetalhesProcesso, DetalhesProcessoViewModel>();
            await Telefone.Aguardar(() => processo.Processo != null);
            await Executar(processo.DocumentosCommand);
            await Tela<ProcessoDocumentosPage, ProcessoDocumentosViewModel>();
            // The list is filled asynchronously, so the test waits for ItemsSource before reading
            // the first document's URL.
            await Telefone.Aguardar(() => Lista().ItemsSource != null);
            // The document URL is captured before tapping so it can be compared with the link the
            // viewer opens.
            var documento = await Telefone.Executar(() => ((IList<ProcessoDocumento>)Lista().ItemsSource)[0].Documento);
            await TocarItem(0);
            var pdf = await Tela<PdfViewerPage, PdfViewerViewModel>();
            // The PDF is shown through the bundled pdf.js viewer, with the file passed in the
            // query string.
            Assert.StartsWith("file:///android_asset/pdfjs/web/viewer.html?file=", ((UrlWebViewSource)pdf.Conteudo).Url);
            // The external link opens the document itself, not the viewer.
            await Executar(pdf.ExternalLinkCommand);
            await Telefone.Aguardar(() => Telefone.LinksAbertos.Contains(new Uri(documento)));
        }

        [Fact]
        public async Task J36_contato_abre_links_e_mapa_no_aparelho()
        {
            var menu = await Menu();
            await Selecionar(menu, "Contato");
            var contato = await Tela<ContatoPage, ContatoViewModel>();
            foreach (var comando in new[] { contato.TapFacebookCommand, contato.TapTelefoneCommand, contato.TapPortalCommand, contato.TapWebmailCommand })
                await Executar(comando);
            // Count also counts repeats, so four means the four expected URIs in total, not four
            // distinct ones.
            await Telefone.Aguardar(() => Telefone.LinksAbertos.Count(x => x.ToString() == "fb://page/000000000000000" || x.ToString() == "tel:+550000000000"
                || x.ToString() == "https://www.orgao.example/" || x.ToString() == "https://webmail.orgao.example/") == 4);

            await Executar(contato.TapMapaEVMELORCommand);
            // The map must open at the exact coordinates and under the given place name.
            await Telefone.Aguardar(() => Xamarin.Essentials.Map.Abertos.Any(x => x.Local.Latitude == -20.311674 && x.Local.Longitude == -40.290421 && x.Opcoes.Name == "Orgao Exemplo"));
        }

        [Fact]
        public async Task J37_sobre_mostra_a_versao()
        {
            var menu = await Menu();
            await Selecionar(menu, "Sobre");
            var sobre = await Tela<SobrePage, SobreViewModel>();
            Assert.Equal("1.0.0", sobre.AppVersion);
            // The label shows the version with a "v" prefix, searched among the labels inside the
            // page's StackLayouts.
            await Telefone.Aguardar(() => ((SobrePage)PaginaAtualSincrona()).Content.LogicalChildren.OfType<StackLayout>().SelectMany(x => x.Children).OfType<Label>().Any(x => x.Text == "v1.0.0"));
        }

        [Fact]
        public async Task J38_configuracoes_trocam_o_servidor_e_mantem_o_token()
        {
            // Signs in before any server change.
            await Entrar(CpfCidadao, SenhaCidadao);
            var menu = await Menu();
            // Ten taps on the hidden command come before opening Configurações, where LOCAL is
            // expected as the selected endpoint.
            for (int i = 0; i < 10; i++)
                await Executar((Command)menu.TapChangeApiUrlCommand);
            await Selecionar(menu, "Configurações");
            var configuracoes = await Tela<ConfiguracaoDsnvPage, ConfiguracaoDsnvViewModel>();
            Assert.Equal(Endpoints.LOCAL, configuracoes.SelectedEndpoint.Nome);

            // Selecting PRODUCAO updates both Endpoints.BaseUrl and the shared client's base
            // address, which gains a trailing slash.
            await Telefone.Executar(() => configuracoes.SelectedEndpoint = configuracoes.ListaEndpoints.Single(x => x.Nome == Endpoints.PRODUCAO));
            Assert.Equal("https://api-mobile.example", Endpoints.BaseUrl);
            Assert.Equal("https://api-mobile.example/", App.httpClient.BaseAddress.ToString());

            var clienteProducao = App.httpClient;
            await Telefone.Executar(() => configuracoes.SelectedEndpoint = configuracoes.ListaEndpoints.Single(x => x.Nome == Endpoints.LOCAL));
            // Switching back replaces App.httpClient with a new instance instead of altering the
            // old one.
            Assert.NotSame(clienteProducao, App.httpClient);
            Assert.Equal(Servidor.Endereco, Endpoints.BaseUrl);
            await Voltar();

            await Executar(await Telefone.Executar(() => menu.TapPerfilPageCommand));
            var perfil = await Tela<PerfilPage, PerfilViewModel>();
            await Executar(perfil.PersonalizacaoCommand);
            var itens = await Tela<ItemPersonalizacaoPage, ItemPersonalizacaoViewModel>();
            // The personalization list must still load three items through the replaced client; it
            // may arrive late or start null.
            await Telefone.Aguardar(() => itens.ItensPersonalizacao?.Count == 3);
        }
    }
}

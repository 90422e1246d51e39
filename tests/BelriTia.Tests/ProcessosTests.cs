/*
 * Exercises case and protocol search: the form's validation rules, paged results, the case details
 * page and its sub-pages (movements, documents, archive, attached cases, agendas and minutes,
 * communications, decisions), and following or unfollowing a case or protocol. Consulta opens the
 * search page through the home screen's command. Processo1 and Protocolo fill the form, call
 * ValidaFormulario, run PesquisarCommand and then wait on the details view model. Server-side
 * checks read Servidor.Estado.Dados, where Usuarios index 0 holds the citizen user's follows and
 * index 1 the staff user's, matching the login that comes before each such check. Tests often call
 * Voltar twice after a details page before starting another search.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Aparelho;
using BelriTia.Model;
using BelriTia.ViewModels;
using BelriTia.Views;
using Xamarin.Forms;
using Xunit;

namespace BelriTia.Tests
{
    [Collection("App")]
    public class ProcessosTests : Aplicativo
    {
        /// <summary>
        /// Opens the search page by running the home screen's process and protocol command, which
        /// is read from the view model first.
        /// </summary>
        private async Task<ConsultaViewModel> Consulta()
        {
            await Executar(await Telefone.Executar(() => App.telaInicialViewModel.TapProcessoProtocoloCommand));
            return await Tela<ConsultaPage, ConsultaViewModel>();
        }

        /// <summary>Searches case 1001/2024, whose only hit opens its details.</summary>
        private async Task<DetalhesProcessoViewModel> Processo1()
        {
            var consulta = await Consulta();
            await Telefone.Executar(() =>
            {
                consulta.Numero = "1001";
                consulta.Ano = "2024";
                // ValidaFormulario is called after the fields are set, because that call is what
                // updates BotaoHabilitado, as the Theory rows show.
                consulta.ValidaFormulario();
            });
            await Executar(consulta.PesquisarCommand);
            var detalhes = await Tela<DetalhesProcesso, DetalhesProcessoViewModel>();
            // Waits until the case is loaded and the view model is no longer busy, so callers can
            // read fields and run commands at once.
            await Telefone.Aguardar(() => detalhes.Processo != null && detalhes.IsNotBusy);
            return detalhes;
        }

        private async Task<DetalhesProtocoloViewModel> Protocolo(string numero, string ano)
        {
            var consulta = await Consulta();
            // Switches the form to protocol search before number and year are filled.
            await Executar(consulta.TapProtocoloCommand);
            await Telefone.Executar(() =>
            {
                consulta.Numero = numero;
                consulta.Ano = ano;
                consulta.ValidaFormulario();
            });
            await Executar(consulta.PesquisarCommand);
            var detalhes = await Tela<DetalhesProtocolo, DetalhesProtocoloViewModel>();
            // Waits for either a loaded protocol or NoRecords, so a number with no match also
            // returns.
            await Telefone.Aguardar(() => (detalhes.Protocolo != null || detalhes.NoRecords) && detalhes.IsNotBusy);
            return detalhes;
        }

        /// <summary>
        /// Each row gives the form fields and whether the search button is enabled. Number and year
        /// go together: year 2024 passes, while 2099, the two-digit 24 and 20a4 fail, and a year
        /// without a number fails. Name, attorney, CPF or OAB alone is enough. A CPF must also be
        /// valid: 390.533.447-05 passes, and the same digits ending in 04 fail. All fields null
        /// leave the button disabled.
        /// </summary>
        [Theory]
        [InlineData("1001", "2024", null, null, null, null, true)]
        [InlineData("1001", "2099", null, null, null, null, false)]
        [InlineData("1001", "24", null, null, null, null, false)]
        [InlineData("1001", "20a4", null, null, null, null, false)]
        [InlineData(null, "2024", null, null, null, null, false)]
        [InlineData(null, null, "Vila Nova", null, null, null, true)]
        [InlineData(null, null, null, "Fernanda", null, null, true)]
        [InlineData(null, null, null, null, "390.533.447-05", null, true)]
        [InlineData(null, null, null, null, "390.533.447-04", null, false)]
        [InlineData(null, null, null, null, null, "ES12345", true)]
        [InlineData(null, null, null, null, null, null, false)]
        public void Consultar_so_com_um_criterio_valido(string numero, string ano, string nome, string procurador, string cpf, string oab, bool habilitado)
        {
            // The view model is built directly with a null argument, so validation is checked
            // without any page or navigation.
            var consulta = new ConsultaViewModel(null) { Numero = numero, Ano = ano, Nome = nome, Procurador = procurador, Cpf = cpf, OabProcurador = oab };
            consulta.ValidaFormulario();
            Assert.Equal(habilitado, consulta.BotaoHabilitado);
        }

        [Fact]
        public async Task J11_consulta_de_processos_paginada()
        {
            var consulta = await Consulta();
            await Telefone.Executar(() =>
            {
                consulta.Nome = "Vila Nova";
                consulta.ValidaFormulario();
            });
            Assert.True(consulta.BotaoHabilitado);
            await Executar(consulta.PesquisarCommand);
            var resultado = await Tela<ResultadoConsultaProcessoPage, ResultadoConsultaProcessoViewModel>();
            // The name search finds 23 cases. The first page holds 20, and scrolling to the end
            // loads the remaining 3.
            await Telefone.Aguardar(() => resultado.processos.Count == 20 && resultado.IsNotBusy);
            await RolarAteOFim();
            await Telefone.Aguardar(() => resultado.processos.Count == 23);

            // Row 22 is the last loaded row, case 23.
            await TocarItem(22);
            var detalhes = await Tela<DetalhesProcesso, DetalhesProcessoViewModel>();
            await Telefone.Aguardar(() => detalhes.Processo?.IdProcesso == 23);
            await Voltar();
            await Voltar();

            // Serra Azul has a single match. It goes straight to the details page for case 25,
            // with no results list in between.
            await Telefone.Executar(() => consulta.Nome = "Serra Azul");
            await Executar(consulta.PesquisarCommand);
            detalhes = await Tela<DetalhesProcesso, DetalhesProcessoViewModel>();
            await Telefone.Aguardar(() => detalhes.Processo?.IdProcesso == 25);
            await Voltar();
            await Voltar();

            // A name with no match shows the results page with NoRecords set.
            await Telefone.Executar(() => consulta.Nome = "Ninguém com este nome");
            await Executar(consulta.PesquisarCommand);
            resultado = await Tela<ResultadoConsultaProcessoPage, ResultadoConsultaProcessoViewModel>();
            await Telefone.Aguardar(() => resultado.NoRecords);
        }

        [Fact]
        public async Task J12_consulta_de_protocolo()
        {
            var detalhes = await Protocolo("1001", "2024");
            // Protocol 1001/2024 gets a title with the number padded to five digits plus a suffix,
            // and ExibeProcesso is true.
            Assert.Equal("Protocolo 01001/2024-1", detalhes.TituloNavbar);
            Assert.True(detalhes.ExibeProcesso);
            await Voltar();
            await Voltar();

            // 9999/2024 is not found, so NoRecords is set and Protocolo stays null.
            detalhes = await Protocolo("9999", "2024");
            Assert.True(detalhes.NoRecords);
            Assert.Null(detalhes.Protocolo);
        }

        [Fact]
        public async Task J13_detalhes_do_processo()
        {
            var detalhes = await Processo1();
            // Case 1's fields as the details view model formats them: the description, the
            // management units joined with a comma, the charge text, four visibility flags and the
            // last movement time.
            Assert.Equal("Processo 01001/2024-2", detalhes.Descricao);
            Assert.Equal("Prefeitura Municipal de Vila Nova, Fundo Municipal de Saúde", detalhes.UnidadeGestora);
            Assert.Equal("Multa de R$ 3.000,00", detalhes.Cobranca);
            Assert.True(detalhes.ExibeRelator && detalhes.ExibeCobranca && detalhes.ExibeAbas && detalhes.ExibeDetalhes);
            Assert.Equal(new System.DateTime(2024, 3, 12, 9, 30, 0), detalhes.DataUltimaMovimentacao);
        }

        [Fact]
        public async Task J14_movimentacoes_do_processo_e_do_protocolo()
        {
            var detalhes = await Processo1();
            await Executar(detalhes.MovimentacoesCommand);
            var movimentacoes = await Tela<MovimentacaoPage, MovimentacaoViewModel>();
            await Telefone.Aguardar(() => movimentacoes.Movimentacoes.Count == 3);
            // Movements carry two-digit line numbers and are listed newest first, 03 to 01. Their
            // date formats as day/month/year and hour:minute.
            Assert.Equal(new[] { "03", "02", "01" }, movimentacoes.Movimentacoes.Select(x => x.LineNumber));
            Assert.Equal("12/03/2024 09:30", movimentacoes.Movimentacoes[0].StrDataMovimentacao);

            // The protocol's movements use the same page type and hold 2 entries, the first going
            // to sector NGF.
            var protocolo = await Protocolo("1001", "2024");
            await Executar(protocolo.MovimentacoesCommand);
            movimentacoes = await Tela<MovimentacaoPage, MovimentacaoViewModel>();
            await Telefone.Aguardar(() => movimentacoes.Movimentacoes.Count == 2);
            Assert.Equal("NGF", movimentacoes.Movimentacoes[0].SiglaSetorDestino);
        }

        [Fact]
        public async Task J15_documentos_e_acervo_abrem_o_pdf()
        {
            var detalhes = await Processo1();
            await Executar(detalhes.DocumentosCommand);
            var documentos = await Tela<ProcessoDocumentosPage, ProcessoDocumentosViewModel>();
            await Telefone.Aguardar(() => documentos.Documentos?.Count == 3);
            // Documents are numbered in ascending order. Row 1, the second document, opens the PDF
            // viewer.
            Assert.Equal(new[] { "01", "02", "03" }, documentos.Documentos.Select(x => x.LineNumber));
            await TocarItem(1);
            var pdf = await Tela<PdfViewerPage, PdfViewerViewModel>();
            // The viewer's URL ends with the document address in URL-encoded form, and the viewer
            // takes that document's title.
            Assert.EndsWith(WebUtility.UrlEncode("https://www.orgao.example/documentos/1-1.pdf"), ((UrlWebViewSource)pdf.Conteudo).Url);
            Assert.Equal("Relatório técnico", pdf.TituloNavbar);
            await Voltar();
            await Voltar();

            // The archive reuses ProcessoDocumentosPage with the title Acervo and 2 entries.
            await Executar(detalhes.AcervoCommand);
            documentos = await Tela<ProcessoDocumentosPage, ProcessoDocumentosViewModel>();
            await Telefone.Aguardar(() => documentos.Documentos?.Count == 2);
            Assert.Equal("Acervo", documentos.TituloNavbar);
            Assert.Equal("Balancete 2022", documentos.Documentos[0].TituloDocumento);
        }

        [Fact]
        public async Task J16_apensos()
        {
            var detalhes = await Processo1();
            await Executar(detalhes.ApensosCommand);
            // Attached cases reuse the results page with the title Processos apensados and list
            // cases 2 and 3.
            var apensos = await Tela<ResultadoConsultaProcessoPage, ResultadoConsultaProcessoViewModel>();
            await Telefone.Aguardar(() => apensos.processos.Count == 2);
            Assert.Equal("Processos apensados", apensos.TituloNavbar);
            Assert.Equal(new long[] { 2, 3 }, apensos.processos.Select(x => x.IdProcesso));
        }

        [Fact]
        public async Task J17_pautas_e_atas()
        {
            var detalhes = await Processo1();
            await Executar(detalhes.PautasAtasCommand);
            var sessoes = await Tela<ProcessoSessaoPage, ProcessoSessaoViewModel>();
            await Telefone.Aguardar(() => sessoes.Sessoes?.Count == 2);

            // Queues the choice for the action sheet that tapping a session opens. The first
            // session offers three documents plus Cancelar, and choosing ATA DA SESSÃO opens its
            // PDF.
            Telefone.Toques.Enqueue("ATA DA SESSÃO");
            await TocarItem(0);
            Assert.Equal(new[] { "PAUTA", "DELIBERAÇÕES", "ATA DA SESSÃO", "Cancelar" }, (await Dialogo("1ª Sessão Ordinária da 1ª Câmara")).Botoes);
            var pdf = await Tela<PdfViewerPage, PdfViewerViewModel>();
            Assert.EndsWith(WebUtility.UrlEncode("https://www.orgao.example/atas/12.pdf"), ((UrlWebViewSource)pdf.Conteudo).Url);
            await Voltar();

            // The second session offers only PAUTA plus Cancelar.
            await TocarItem(1);
            Assert.Equal(new[] { "PAUTA", "Cancelar" }, (await Dialogo("5ª Sessão Ordinária do Plenário")).Botoes);
        }

        [Fact]
        public async Task J18_e_J19_comunicacoes_e_deliberacoes_tem_cada_uma_os_seus_dados()
        {
            var detalhes = await Processo1();
            await Executar(detalhes.ComunicacoesCommand);
            var comunicacoes = await Tela<ComunicacaoAtoProcessualPage, ComunicacaoAtoProcessualViewModel>();
            await Telefone.Aguardar(() => comunicacoes.Comunicacoes?.Count == 2);
            // Each communication carries its own flags: the first has a deadline extension, and
            // the second has no reply date.
            Assert.Equal("Citação 123/2024", comunicacoes.Comunicacoes[0].Comunicacao);
            Assert.True(comunicacoes.Comunicacoes[0].TemProrrogacaoPrazo);
            Assert.False(comunicacoes.Comunicacoes[1].TemDataResposta);
            await Voltar();

            await Executar(detalhes.DeliberacoesCommand);
            var deliberacoes = await Tela<DeliberacaoPage, DeliberacaoViewModel>();
            await Telefone.Aguardar(() => deliberacoes.Deliberacoes?.Count == 2);
            // Tapping the first decision opens its judgment's PDF.
            await TocarItem(0);
            var pdf = await Tela<PdfViewerPage, PdfViewerViewModel>();
            Assert.EndsWith(WebUtility.UrlEncode("https://www.orgao.example/deliberacoes/acordao-310-2024.pdf"), ((UrlWebViewSource)pdf.Conteudo).Url);
        }

        [Fact]
        public async Task J20_acompanhar_e_parar_de_acompanhar_processo()
        {
            var detalhes = await Processo1();
            // Without a login, following shows a login-required dialog instead of the annotation
            // page.
            await Executar(detalhes.FavoritoCommand);
            await Dialogo("você precisa efetuar o login");
            await Voltar();
            await Voltar();

            await Entrar(CpfCidadao, SenhaCidadao);
            detalhes = await Processo1();
            // The icon is regular while the case is not followed and solid once it is.
            Assert.Equal("regular", detalhes.TipoIcone);
            await Executar(detalhes.FavoritoCommand);
            var anotacao = await Tela<AnotacaoAcompanhamentoProcessoPage, AnotacaoAcompanhamentoProcessoViewModel>();
            Assert.Equal("Acompanhar", anotacao.Concluir);
            // The comment is stored on the server under the citizen user's followed cases, keyed
            // by case id 1.
            await Telefone.Executar(() => anotacao.Comentario = "Contas de 2024");
            await Executar(anotacao.AcompanhamentoCommand);
            await Dialogo("A partir de agora será notificado");
            await Tela<DetalhesProcesso, DetalhesProcessoViewModel>();
            await Telefone.Aguardar(() => detalhes.TipoIcone == "solid");
            Assert.Equal("Contas de 2024", (string)Servidor.Estado.Dados["Usuarios"][0]["Acompanhamentos"]["Processos"]["1"]);

            // Tapping the favorite again on a followed case opens the same page in stop mode.
            // Confirming it removes the server entry and resets the icon.
            await Executar(detalhes.FavoritoCommand);
            anotacao = await Tela<AnotacaoAcompanhamentoProcessoPage, AnotacaoAcompanhamentoProcessoViewModel>();
            Assert.Equal("Parar o acompanhamento", anotacao.Concluir);
            await Executar(anotacao.AcompanhamentoCommand);
            await Dialogo("não será mais notificado");
            await Telefone.Aguardar(() => detalhes.TipoIcone == "regular");
            Assert.Empty(Servidor.Estado.Dados["Usuarios"][0]["Acompanhamentos"]["Processos"].AsObject());
        }

        [Fact]
        public async Task J21_acompanhar_e_parar_de_acompanhar_protocolo()
        {
            await Entrar(CpfCidadao, SenhaCidadao);
            // Protocol 1002 is followed with no comment. The server then holds key 1002 under
            // Protocolos.
            var detalhes = await Protocolo("1002", "2024");
            await Executar(detalhes.FavoritoCommand);
            var anotacao = await Tela<AnotacaoAcompanhamentoProtocoloPage, AnotacaoAcompanhamentoProtocoloViewModel>();
            await Executar(anotacao.AcompanhamentoCommand);
            await Dialogo("A partir de agora será notificado");
            await Telefone.Aguardar(() => detalhes.TipoIcone == "solid");
            Assert.True(Servidor.Estado.Dados["Usuarios"][0]["Acompanhamentos"]["Protocolos"].AsObject().ContainsKey("1002"));

            await Executar(detalhes.FavoritoCommand);
            anotacao = await Tela<AnotacaoAcompanhamentoProtocoloPage, AnotacaoAcompanhamentoProtocoloViewModel>();
            await Executar(anotacao.AcompanhamentoCommand);
            await Telefone.Aguardar(() => detalhes.TipoIcone == "regular");
            Assert.Empty(Servidor.Estado.Dados["Usuarios"][0]["Acompanhamentos"]["Protocolos"].AsObject());
        }

        [Fact]
        public async Task J22_lista_de_acompanhamentos_abre_os_detalhes()
        {
            await Entrar(CpfServidor, SenhaServidor);
            var consulta = await Consulta();
            await Executar(consulta.AcompanhamentosCommand);
            var acompanhamentos = await Tela<AcompanhamentosPage, AcompanhamentosViewModel>();
            // The staff user starts with exactly one followed case and one followed protocol.
            await Telefone.Aguardar(() => acompanhamentos.processos?.Count == 1 && acompanhamentos.protocolos?.Count == 1);

            await TocarItem(0);
            var processo = await Tela<DetalhesProcesso, DetalhesProcessoViewModel>();
            await Telefone.Aguardar(() => processo.Processo?.IdProcesso == 1 && processo.TipoIcone == "solid");
            await Voltar();

            await Executar(acompanhamentos.TapProtocoloCommand);
            // lista: 1 taps a row in the second list, the protocols list shown after
            // TapProtocoloCommand.
            await TocarItem(0, lista: 1);
            var protocolo = await Tela<DetalhesProtocolo, DetalhesProtocoloViewModel>();
            await Telefone.Aguardar(() => protocolo.Protocolo?.Id == 1001);

            // The list found with no case files shows the one followed after.
            Servidor.Estado.Dados["Usuarios"][1]["Acompanhamentos"]["Processos"].AsObject().Clear();
            // After the server's followed cases are cleared, going back must show
            // NoRecordsProcesso while the protocol list keeps its entry.
            await Executar(protocolo.VoltarCommand);
            await Telefone.Aguardar(() => acompanhamentos.NoRecordsProcesso && acompanhamentos.protocolos.Count == 1);
            await TocarItem(0, lista: 1);
            protocolo = await Tela<DetalhesProtocolo, DetalhesProtocoloViewModel>();
            await Telefone.Aguardar(() => protocolo.Protocolo?.Id == 1001 && protocolo.IsNotBusy);
            // From the protocol, ProcessoCommand opens its case, now shown as not followed.
            // Following it again and going back through the protocol must bring the case list back
            // to 1 entry.
            await Executar(protocolo.ProcessoCommand);
            processo = await Tela<DetalhesProcesso, DetalhesProcessoViewModel>();
            await Telefone.Aguardar(() => processo.Processo?.IdProcesso == 1 && processo.TipoIcone == "regular");
            await Executar(processo.FavoritoCommand);
            await Executar((await Tela<AnotacaoAcompanhamentoProcessoPage, AnotacaoAcompanhamentoProcessoViewModel>()).AcompanhamentoCommand);
            await Telefone.Aguardar(() => processo.TipoIcone == "solid");
            await Executar(processo.VoltarCommand);
            await Tela<DetalhesProtocolo, DetalhesProtocoloViewModel>();
            await Executar(protocolo.VoltarCommand);
            await Telefone.Aguardar(() => acompanhamentos.processos.Count == 1);
            Assert.False(await Telefone.Executar(() => acompanhamentos.NoRecordsProcesso));
        }
    }
}

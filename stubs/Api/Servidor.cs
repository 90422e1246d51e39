// Stand-in for the court's REST API: every route the app's Refit interfaces call, served in memory
// from dados.json. Searches filter and page for real, per-user state follows the bearer token, and
// errors carry the body the app reads (a JSON string holding Code and Message).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Api
{
    public class Conta
    {
        public string Login { get; set; }
        public string Senha { get; set; }
        public string Cpf { get; set; }
        public string Email { get; set; }
        public string NomeMae { get; set; }
        public bool NomeMaeDesconhecido { get; set; }
        public DateTime DataNascimento { get; set; }
    }

    public class Servidor
    {
        public WebApplication App { get; private set; }
        public Estado Estado { get; private set; }

        /// <summary>Address the server listens on, once started.</summary>
        public string Endereco =>
            App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

        public static Servidor Criar(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var servidor = new Servidor
            {
                App = builder.Build(),
                Estado = new Estado(JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dados.json"))).AsObject())
            };
            servidor.Mapear();
            return servidor;
        }

        internal static IResult Erro(int status, string code, string mensagem) =>
            Results.Json(JsonSerializer.Serialize(new { Code = code, Message = mensagem, ExceptionType = "NegocioException" }), statusCode: status);

        internal static IResult NaoEncontrado(string mensagem) => Erro(404, "inexistente", mensagem);

        internal static readonly IResult NaoAutorizado = Erro(401, "naoautorizado", "Sessão expirada. Faça o login novamente.");

        private static IResult Pagina(IEnumerable<JsonNode> itens, int inicio, int? maximo) =>
            Results.Json(itens.Skip(Math.Max(inicio, 0)).Take(maximo ?? 20).ToList());

        private void Mapear()
        {
            var app = App;
            var e = Estado;

            // Conta
            app.MapPost("/Login", (Conta conta) =>
            {
                var token = e.Login(conta.Login, conta.Senha);
                return token == null
                    ? Erro(400, "invalido", "CPF ou senha inválidos.")
                    : Results.Json(new { Authenticated = true, AccessToken = token, Created = DateTime.Now.ToString("s"), Expiration = DateTime.Now.AddDays(30).ToString("s"), Message = "OK", TipoServidor = e.Usuario(token)["TipoServidor"].GetValue<int>() });
            });
            app.MapGet("/ObterUsuario", (HttpRequest r) => e.Usuario(Token(r)) is JsonObject u ? Results.Json(Estado.Publico(u)) : NaoAutorizado);
            app.MapPost("/RegistrarTokenNotificacao", (HttpRequest r, string token, int tipoDispositivo) =>
            {
                if (!(e.Usuario(Token(r)) is JsonObject u))
                    return NaoAutorizado;
                u["TokenNotificacao"] = token;
                u["TipoDispositivo"] = tipoDispositivo;
                return Results.Ok();
            });
            app.MapPost("/Logout", (HttpRequest r) => e.Tokens.Remove(Token(r) ?? "") ? Results.Ok() : NaoAutorizado);
            app.MapPost("/ModificarSenha", (HttpRequest r, string senhaAtual, string novaSenha) =>
            {
                if (!(e.Usuario(Token(r)) is JsonObject u))
                    return NaoAutorizado;
                if ((string)u["Senha"] != senhaAtual)
                    return Erro(400, "invalido", "A senha atual não confere.");
                u["Senha"] = novaSenha;
                return Results.Ok();
            });
            app.MapPost("/RecuperarSenha", (string cpf, string email) =>
                e.RecuperarSenha(cpf, email) ? Results.Ok() : Erro(400, "invalido", "CPF e e-mail não conferem com um cadastro."));
            app.MapPost("/CadastrarNovaSenha", (string token, string senha) =>
                e.CadastrarNovaSenha(token, senha) ? Results.Ok() : Erro(400, "invalido", "O link de recuperação de senha é inválido ou já foi usado."));
            app.MapPost("/Registrar", (Conta conta) => e.Registrar(conta));
            app.MapGet("/ObterIdentidadeFuncional", (HttpRequest r) =>
            {
                if (!(e.Usuario(Token(r)) is JsonObject u))
                    return NaoAutorizado;
                if (!(bool)u["Servidor"])
                    return Erro(403, "naoservidor", "Identidade funcional disponível apenas para servidores.");
                return Results.Json(new { ImageByte = u["IdentidadeFuncional"], TipoServidor = u["TipoServidor"] });
            });

            // Processos
            app.MapGet("/ObterProcesso/{id}", (HttpRequest r, long id) =>
                e.Processo(id) is JsonObject p ? Results.Json(e.ComAcompanhamento(p, "Processos", "IdProcesso", Token(r))) : NaoEncontrado("Processo não encontrado."));
            app.MapGet("/ListarProcesso", (HttpRequest r, string numero, string ano, string nomeParte, string nomeProcurador, string cpfParte, string oabProcurador, int startRecord, int? maxRecords) =>
                Pagina(e.BuscarProcessos(numero, ano, nomeParte, nomeProcurador, cpfParte, oabProcurador), startRecord, maxRecords));
            app.MapGet("/ListarProcessosApensados", (long idProcesso, int startRecord, int? maxRecords) =>
                e.Processo(idProcesso) is JsonObject p
                    ? Pagina(p["Apensos"].AsArray().Select(x => (JsonNode)e.Processo((long)x)), startRecord, maxRecords)
                    : NaoEncontrado("Processo não encontrado."));
            app.MapGet("/ListarProcessoMovimentacao", (long idProcesso) => Lista(e.Processo(idProcesso), "Movimentacoes"));
            app.MapGet("/ListarProcessoDocumentos", (long idProcesso) => Lista(e.Processo(idProcesso), "Documentos"));
            app.MapGet("/ListarProcessoDocumentosAcervo", (long idProcesso) => Lista(e.Processo(idProcesso), "Acervo"));
            app.MapGet("/ListarSessoesProcesso", (long idProcesso) => Lista(e.Processo(idProcesso), "Sessoes"));
            app.MapGet("/Consulta", (long idProcesso) => Lista(e.Processo(idProcesso), "Comunicacoes"));
            app.MapGet("/ListarDeliberacoes", (long idProcesso) => Lista(e.Processo(idProcesso), "Deliberacoes"));
            app.MapPost("/SalvarAcompanhamento", (HttpRequest r, long idProcesso, string comentario, bool notificacao) =>
                e.Acompanhar(Token(r), "Processos", e.Processo(idProcesso), idProcesso, comentario));
            app.MapDelete("/ExcluirAcompanhamentoProcesso", (HttpRequest r, long idProcesso) =>
                e.Acompanhar(Token(r), "Processos", e.Processo(idProcesso), idProcesso, null));
            app.MapGet("/ListarProcessosAcompanhados", (HttpRequest r) =>
                e.Acompanhados(Token(r), "Processos", id => e.Processo(id)));

            // Protocolos
            app.MapGet("/ObterProtocolo", (HttpRequest r, int numero, int ano) =>
                e.Protocolo(numero, ano) is JsonObject p ? Results.Json(e.ComAcompanhamento(p, "Protocolos", "Id", Token(r))) : NaoEncontrado("Protocolo não encontrado."));
            app.MapGet("/ListarProtocoloMovimentacao", (long idProtocolo) => Lista(e.Protocolo(idProtocolo), "Movimentacoes"));
            app.MapPost("/SalvarAcompanhamentoProtocolo", (HttpRequest r, long idProtocolo, string comentario, bool notificacao) =>
                e.Acompanhar(Token(r), "Protocolos", e.Protocolo(idProtocolo), idProtocolo, comentario));
            app.MapDelete("/ExcluirAcompanhamentoProtocolo", (HttpRequest r, long idProtocolo) =>
                e.Acompanhar(Token(r), "Protocolos", e.Protocolo(idProtocolo), idProtocolo, null));
            app.MapGet("/ListarProtocolosAcompanhados", (HttpRequest r) =>
                e.Acompanhados(Token(r), "Protocolos", id => e.Protocolo(id)));

            // Notificações
            app.MapGet("/ListarNotificacoesPosterioresData", (HttpRequest r, string dataReferencia) =>
            {
                if (!(e.Usuario(Token(r)) is JsonObject u))
                    return NaoAutorizado;
                var desde = DateTimeOffset.TryParse(dataReferencia, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var data) ? data : DateTimeOffset.MinValue;
                return Results.Json(u["Notificacoes"].AsArray().Where(x => DateTimeOffset.Parse((string)x["DataCriacao"], CultureInfo.InvariantCulture) > desde).ToList());
            });
            app.MapGet("/ObterNotificacao/{id}", (HttpRequest r, long id) =>
                e.Usuario(Token(r)) is JsonObject u
                    ? (u["Notificacoes"].AsArray().FirstOrDefault(x => (long)x["Id"] == id) is JsonNode n ? Results.Json(n) : NaoEncontrado("Notificação não encontrada."))
                    : NaoAutorizado);
            app.MapPost("/ListarNotificacoes", (HttpRequest r, [FromBody] long[] ids) =>
                e.Usuario(Token(r)) is JsonObject u ? Results.Json(u["Notificacoes"].AsArray().Where(x => ids.Contains((long)x["Id"])).ToList()) : NaoAutorizado);
            app.MapPost("/ListarDiarioNotificacaoVisualizada", (HttpRequest r, [FromBody] long[] ids) =>
            {
                if (!(e.Usuario(Token(r)) is JsonObject u))
                    return NaoAutorizado;
                foreach (var n in u["Notificacoes"].AsArray().Where(x => ids.Contains((long)x["Id"]) && x["DataLeitura"] == null))
                    n["DataLeitura"] = DateTimeOffset.Now.ToString("o");
                return Results.Ok();
            });
            app.MapGet("/ListarTotalNotificacoesPessoaNaoLidas", (HttpRequest r) =>
                e.Usuario(Token(r)) is JsonObject u ? Results.Json(u["Notificacoes"].AsArray().Count(x => x["DataLeitura"] == null)) : NaoAutorizado);
            app.MapGet("/ObterDiarioNotificacao", (HttpRequest r, long idDiarioNotificacao) =>
                e.Usuario(Token(r)) == null ? NaoAutorizado
                : e.Item("Diarios", idDiarioNotificacao) is JsonNode d ? Results.Json(d) : NaoEncontrado("Diário não encontrado."));

            // Conteúdo
            app.MapGet("/ListarNoticias", (int page, int? maxRecords) =>
                Pagina(e.Dados["Noticias"].AsArray().Select(Estado.Resumo), (page - 1) * (maxRecords ?? 20), maxRecords));
            app.MapGet("/ObterNoticia/{id}", (long id) => e.Item("Noticias", id) is JsonNode n ? Results.Json(n) : NaoEncontrado("Notícia não encontrada."));
            // The live session is the first of the list and counts in the paging like the others.
            app.MapGet("/ListarSessoes", (int startRecord, int? maxRecords) => Pagina(e.Dados["Sessoes"].AsArray(), startRecord, maxRecords));
            app.MapGet("/ListarCategorias", () => Results.Json(e.Dados["Categorias"]));
            app.MapGet("/ListarCursos", (long idCategoria) =>
                e.Item("Categorias", idCategoria) == null ? NaoEncontrado("Categoria não encontrada.")
                : Results.Json(e.Dados["Cursos"].AsArray().Where(x => (long)x["IdCategoria"] == idCategoria).ToList()));
            app.MapGet("/ListarCalendarioObrigacoes", () => Results.Json(e.Dados["CalendarioObrigacoes"]));
            app.MapGet("/ListarCalendarioServidor", (HttpRequest r) =>
                e.Usuario(Token(r)) is JsonObject u && (bool)u["Servidor"] ? Results.Json(e.Dados["CalendarioServidor"]) : NaoAutorizado);
            app.MapGet("/ListarPersonalizacaoItens", (HttpRequest r) =>
                e.Usuario(Token(r)) is JsonObject u ? Results.Json(e.Personalizacao(u)) : NaoAutorizado);
            app.MapPost("/SetPersonalizacao", (HttpRequest r, long idItemPersonalizacao) =>
                e.Usuario(Token(r)) is JsonObject u
                    ? (e.Item("ItensPersonalizacao", idItemPersonalizacao) == null ? NaoEncontrado("Item não encontrado.") : Results.Json(e.AlternarPersonalizacao(u, idItemPersonalizacao)))
                    : NaoAutorizado);
            app.MapGet("/{codigo}", (string codigo) =>
                Results.Json(e.Dados["Autenticidades"][codigo] ?? new JsonObject { ["Sucesso"] = false, ["Mensagem"] = "Código de autenticidade não encontrado.", ["Assinaturas"] = new JsonObject() }));
        }

        private static IResult Lista(JsonNode item, string lista) =>
            item == null ? NaoEncontrado("Registro não encontrado.") : Results.Json(item[lista]);

        private static string Token(HttpRequest r)
        {
            var cabecalho = r.Headers.Authorization.ToString();
            return cabecalho.StartsWith("Bearer ") ? cabecalho.Substring(7).Trim() : null;
        }
    }
}

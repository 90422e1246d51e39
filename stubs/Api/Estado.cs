// Stand-in for the court's REST API: the data and per-user state the routes read and change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Api
{
    public class Estado
    {
        public JsonObject Dados { get; }

        /// <summary>Bearer token → user id.</summary>
        public Dictionary<string, long> Tokens { get; } = new Dictionary<string, long>();

        /// <summary>Password reset token → user id, as sent in the e-mail.</summary>
        public Dictionary<string, long> TokensSenha { get; } = new Dictionary<string, long>();

        /// <summary>E-mails sent, as (address, text).</summary>
        public List<(string Para, string Texto)> Emails { get; } = new List<(string, string)>();

        public Estado(JsonObject dados)
        {
            Dados = dados;
        }

        private JsonArray Usuarios => Dados["Usuarios"].AsArray();

        public static string Digitos(string texto) => new string((texto ?? "").Where(char.IsDigit).ToArray());

        private static string SemAcento(string texto) =>
            new string((texto ?? "").Normalize(NormalizationForm.FormD).Where(x => CharUnicodeInfo.GetUnicodeCategory(x) != UnicodeCategory.NonSpacingMark).ToArray()).ToLowerInvariant();

        private JsonObject UsuarioPorCpf(string cpf) =>
            Usuarios.FirstOrDefault(x => Digitos((string)x["Cpf"]) == Digitos(cpf) && Digitos(cpf).Length == 11)?.AsObject();

        public JsonObject Usuario(string token) =>
            token != null && Tokens.TryGetValue(token, out var id) ? Usuarios.First(x => (long)x["Id"] == id).AsObject() : null;

        public JsonNode Item(string lista, long id) => Dados[lista].AsArray().FirstOrDefault(x => (long)x["Id"] == id);

        /// <summary>The user as the app receives it: no password, notifications or ID card.</summary>
        public static JsonObject Publico(JsonObject usuario)
        {
            var copia = usuario.DeepClone().AsObject();
            foreach (var campo in new[] { "Senha", "Notificacoes", "IdentidadeFuncional", "Acompanhamentos", "Personalizacao" })
                copia.Remove(campo);
            return copia;
        }

        public string Login(string login, string senha)
        {
            var usuario = UsuarioPorCpf(login);
            if (usuario == null || (string)usuario["Senha"] != senha)
                return null;
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = (long)usuario["Id"];
            return token;
        }

        /// <summary>A new account for a person of the CPF registry (Pessoas), under the registry's name.</summary>
        public IResult Registrar(Conta conta)
        {
            if (UsuarioPorCpf(conta.Cpf) != null)
                return Servidor.Erro(400, "existe", "Este CPF já possui cadastro.");
            var pessoa = Dados["Pessoas"].AsArray().FirstOrDefault(x => Digitos((string)x["Cpf"]) == Digitos(conta.Cpf));
            if (pessoa == null)
                return Servidor.Erro(400, "cpfnaoencontrado", "CPF não encontrado no cadastro de pessoas.");
            Usuarios.Add(new JsonObject
            {
                ["Id"] = Usuarios.Max(x => (long)x["Id"]) + 1,
                ["NomeCompleto"] = (string)pessoa["NomeCompleto"],
                ["Cpf"] = conta.Cpf,
                ["Email"] = conta.Email,
                ["NomeMae"] = conta.NomeMae,
                ["NomeMaeDesconhecido"] = conta.NomeMaeDesconhecido,
                ["DataNascimento"] = conta.DataNascimento.ToString("s"),
                ["Senha"] = conta.Senha,
                ["Servidor"] = false,
                ["TipoServidor"] = 0,
                ["Notificacoes"] = new JsonArray(),
                ["Acompanhamentos"] = new JsonObject()
            });
            return Results.Ok();
        }

        /// <summary>Sends the reset e-mail (printed on the console) when CPF and e-mail match.</summary>
        public bool RecuperarSenha(string cpf, string email)
        {
            var usuario = UsuarioPorCpf(cpf);
            if (usuario == null || !string.Equals((string)usuario["Email"], email?.Trim(), StringComparison.OrdinalIgnoreCase))
                return false;
            var token = Guid.NewGuid().ToString("N");
            TokensSenha[token] = (long)usuario["Id"];
            var texto = $"Para redefinir a sua senha abra o link no aparelho: belritia://AlterarSenha?token={token}";
            Emails.Add(((string)usuario["Email"], texto));
            Console.WriteLine($"[e-mail para {usuario["Email"]}] {texto}");
            return true;
        }

        public bool CadastrarNovaSenha(string token, string senha)
        {
            if (token == null || !TokensSenha.Remove(token, out var id) || string.IsNullOrEmpty(senha))
                return false;
            Usuarios.First(x => (long)x["Id"] == id)["Senha"] = senha;
            return true;
        }

        public JsonObject Processo(long id) => Item("Processos", id)?.AsObject();

        public JsonObject Protocolo(long id) => Item("Protocolos", id)?.AsObject();

        public JsonObject Protocolo(int numero, int ano) =>
            Dados["Protocolos"].AsArray().FirstOrDefault(x => (int)x["Numero"] == numero && (int)x["Ano"] == ano)?.AsObject();

        /// <summary>Every given criterion must match; with none, nothing is found.</summary>
        public IEnumerable<JsonNode> BuscarProcessos(string numero, string ano, string nomeParte, string nomeProcurador, string cpfParte, string oabProcurador)
        {
            var criterios = new[] { numero, ano, nomeParte, nomeProcurador, cpfParte, oabProcurador };
            if (criterios.All(string.IsNullOrWhiteSpace))
                return Enumerable.Empty<JsonNode>();
            return Dados["Processos"].AsArray().Where(p =>
                (string.IsNullOrWhiteSpace(numero) || ((int)p["Numero"]).ToString() == numero.Trim().TrimStart('0')) &&
                (string.IsNullOrWhiteSpace(ano) || ((int)p["Ano"]).ToString() == ano.Trim()) &&
                (string.IsNullOrWhiteSpace(nomeParte) || p["Partes"].AsArray().Any(x => SemAcento((string)x["Nome"]).Contains(SemAcento(nomeParte.Trim())))) &&
                (string.IsNullOrWhiteSpace(cpfParte) || p["Partes"].AsArray().Any(x => Digitos((string)x["Cpf"]) == Digitos(cpfParte))) &&
                (string.IsNullOrWhiteSpace(nomeProcurador) || p["Procuradores"].AsArray().Any(x => SemAcento((string)x["Nome"]).Contains(SemAcento(nomeProcurador.Trim())))) &&
                (string.IsNullOrWhiteSpace(oabProcurador) || p["Procuradores"].AsArray().Any(x => SemAcento((string)x["Oab"]) == SemAcento(oabProcurador.Trim()))));
        }

        private static JsonObject Acompanhamentos(JsonObject usuario, string tipo)
        {
            var todos = (usuario["Acompanhamentos"] ??= new JsonObject()).AsObject();
            return (todos[tipo] ??= new JsonObject()).AsObject();
        }

        /// <summary>A copy with Acompanhando for the token's user (null without a user).</summary>
        public JsonObject ComAcompanhamento(JsonObject item, string tipo, string chave, string token)
        {
            var copia = item.DeepClone().AsObject();
            var usuario = Usuario(token);
            copia["Acompanhando"] = usuario == null ? null : Acompanhamentos(usuario, tipo).ContainsKey(((long)item[chave]).ToString());
            return copia;
        }

        /// <summary>Follows the item with the comment, or stops following it when the comment is null.</summary>
        public IResult Acompanhar(string token, string tipo, JsonObject item, long id, string comentario)
        {
            var usuario = Usuario(token);
            if (usuario == null)
                return Servidor.NaoAutorizado;
            if (item == null)
                return Servidor.NaoEncontrado("Registro não encontrado.");
            var lista = Acompanhamentos(usuario, tipo);
            if (comentario == null)
                lista.Remove(id.ToString());
            else
                lista[id.ToString()] = comentario;
            return Results.Ok();
        }

        public IResult Acompanhados(string token, string tipo, Func<long, JsonObject> buscar)
        {
            var usuario = Usuario(token);
            if (usuario == null)
                return Servidor.NaoAutorizado;
            return Results.Json(Acompanhamentos(usuario, tipo).Select(x => buscar(long.Parse(x.Key))).ToList());
        }

        public List<JsonObject> Personalizacao(JsonObject usuario)
        {
            var escolhas = (usuario["Personalizacao"] ??= new JsonObject()).AsObject();
            return Dados["ItensPersonalizacao"].AsArray().Select(x =>
            {
                var item = x.DeepClone().AsObject();
                if (escolhas[((long)x["Id"]).ToString()] is JsonNode escolha)
                    item["Selected"] = (bool)escolha;
                return item;
            }).ToList();
        }

        /// <summary>Turns the item on or off for the user and returns its new state.</summary>
        public bool AlternarPersonalizacao(JsonObject usuario, long id)
        {
            var novo = !(bool)Personalizacao(usuario).First(x => (long)x["Id"] == id)["Selected"];
            usuario["Personalizacao"][id.ToString()] = novo;
            return novo;
        }

        /// <summary>A news item in a list: everything but its page.</summary>
        public static JsonNode Resumo(JsonNode noticia)
        {
            var copia = noticia.DeepClone().AsObject();
            copia.Remove("Html");
            return copia;
        }
    }
}

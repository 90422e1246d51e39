/*
 * Tests the validation helpers for CPF, email and password strength, and the helper that turns a
 * Refit error wrapped in an AggregateException into a status, code and message. It also tests the
 * display properties that the notification type and session models compute. Each test builds its
 * input inline and asserts on return values, so no test depends on another.
 */
using BelriTia.Helpers;
using Xunit;

namespace BelriTia.Tests
{
    public class RegrasTests
    {
        /// <summary>
        /// Punctuation is optional and a wrong last check digit fails. All-equal digits must fail
        /// even though 111.111.111-11 gives check digits 1 and 1 (540 % 11 = 1, 650 % 11 = 1). Ten
        /// digits, a letter, or null must return false rather than throw.
        /// </summary>
        [Theory]
        [InlineData("529.982.247-25", true)]
        [InlineData("52998224725", true)]
        [InlineData("529.982.247-24", false)]
        [InlineData("111.111.111-11", false)]
        [InlineData("5299822472", false)]
        [InlineData("529.982.247-2a", false)]
        [InlineData(null, false)]
        public void Cpf_confere_os_dois_digitos_verificadores(string cpf, bool valido)
        {
            Assert.Equal(valido, Util.IsCpf(cpf));
        }

        /// <summary>
        /// The cases require a dot in the domain, no space anywhere and a non-empty part before the
        /// @.
        /// </summary>
        [Theory]
        [InlineData("maria@exemplo.com.br", true)]
        [InlineData("maria@exemplo", false)]
        [InlineData("maria exemplo@x.com", false)]
        [InlineData("@exemplo.com", false)]
        public void Email_confere_a_forma(string email, bool valido)
        {
            Assert.Equal(valido, Util.ValidarEmail(email));
        }

        /// <summary>
        /// Each string adds one trait over the previous one: a length of at least 8, an uppercase
        /// letter, a digit, then a symbol. The expected strength rises by 0.2 per step, so the
        /// result is the share of the five enabled criteria met. The comparison uses six decimals
        /// to absorb floating-point error.
        /// </summary>
        [Theory]
        [InlineData("abc", 0.2)]
        [InlineData("abcdefgh", 0.4)]
        [InlineData("Abcdefgh", 0.6)]
        [InlineData("Abcdefg1", 0.8)]
        [InlineData("Abcdef1!", 1.0)]
        public void Forca_da_senha_conta_os_criterios_atendidos(string senha, double forca)
        {
            Assert.Equal(forca, Util.ForcaSenha(senha, 8, true, true, true, true, true), 6);
            // The ValidarSenha extension must accept only the string that meets every criterion,
            // which is strength 1.0.
            Assert.Equal(forca >= 1, senha.ValidarSenha());
        }
    }
}

namespace BelriTia.Tests
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using BelriTia.Helpers;
    using Refit;
    using Xunit;

    public class ApiExceptionHelperTests
    {
        /// <summary>
        /// Builds a real Refit ApiException from a fake POST response carrying the given status and
        /// body. It then wraps it in an AggregateException, the shape a failed Task reports.
        /// </summary>
        private static async Task<AggregateException> Falha(HttpStatusCode status, string corpo)
        {
            var pedido = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1/Registrar");
            var resposta = new HttpResponseMessage(status) { Content = new StringContent(corpo, Encoding.UTF8, "application/json"), RequestMessage = pedido };
            return new AggregateException(await ApiException.Create(pedido, HttpMethod.Post, resposta, new RefitSettings()));
        }

        [Fact]
        public async Task Le_o_codigo_e_a_mensagem_do_corpo_do_erro()
        {
            // The body is a JSON string whose content is itself the JSON object, so the helper has
            // to decode twice to reach Code and Message.
            var erro = await Falha(HttpStatusCode.BadRequest, "\"{\\\"Code\\\":\\\"existe\\\",\\\"Message\\\":\\\"Este CPF já possui cadastro.\\\"}\"");
            Assert.Equal("Este CPF já possui cadastro.", ApiExceptionHelper.GetException(erro, out HttpStatusCode status, out string codigo, out _));
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal("existe", codigo);
        }

        /// <summary>
        /// A 500 response, or a 400 with a body that is not JSON, falls back to the
        /// AggregateException's own message. The status is then reported as InternalServerError
        /// even when the response was 400.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.InternalServerError, "\"{\\\"Code\\\":\\\"x\\\",\\\"Message\\\":\\\"interno\\\"}\"")]
        [InlineData(HttpStatusCode.BadRequest, "<html>erro</html>")]
        public async Task Erro_500_ou_corpo_ilegivel_fica_com_a_mensagem_geral(HttpStatusCode statusHttp, string corpo)
        {
            var erro = await Falha(statusHttp, corpo);
            Assert.Equal(erro.Message, ApiExceptionHelper.GetException(erro, out HttpStatusCode status));
            Assert.Equal(HttpStatusCode.InternalServerError, status);
        }
    }
}

namespace BelriTia.Tests
{
    using BelriTia.Model;
    using Xunit;

    public class TipoNotificacaoTests
    {
        [Fact]
        public void Hora_da_ultima_notificacao_de_hoje_no_relogio_local_com_qualquer_fuso()
        {
            var meioDia = System.DateTime.Today.AddHours(12);
            // The value is set at local noon and then moved to a -3 hour offset. The expected
            // "12:00" means the property converts back to the local clock before formatting.
            var tipo = new TipoNotificacao { UltimaNotificacao = new System.DateTimeOffset(meioDia).ToOffset(System.TimeSpan.FromHours(-3)) };
            Assert.Equal("12:00", tipo.HoraUltimaNotificacao);
        }
    }

    public class SessaoTests
    {
        /// <summary>
        /// Only video and pauta are exercised. Virtual set to true must yield "VIRTUAL" in every
        /// case, and the background is white when the session exists and F7F7F7 otherwise.
        /// </summary>
        [Theory]
        [InlineData(null, null, null, null, false, false)]
        [InlineData("v1", null, null, null, true, true)]
        [InlineData(null, "p.pdf", null, null, false, true)]
        public void Sessao_existe_quando_tem_video_pauta_deliberacoes_ou_ata(string video, string pauta, string deliberacoes, string ata, bool temVideo, bool existe)
        {
            var sessao = new Sessao { VideoId = video, Pauta = pauta, Deliberacoes = deliberacoes, Ata = ata, Virtual = true };
            Assert.Equal(existe, sessao.ExisteSessao);
            // The live iframe URL must embed the video id only when one is set; a null URL counts
            // as false.
            Assert.Equal(temVideo, sessao.IframeUrlAoVivo?.Contains("videoId: '" + video + "'") ?? false);
            Assert.Equal("VIRTUAL", sessao.StrAoVivo);
            Assert.Equal(existe ? Xamarin.Forms.Color.White : Xamarin.Forms.Color.FromHex("F7F7F7"), sessao.FundoExisteSessao);
        }
    }
}

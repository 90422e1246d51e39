using Refit;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Endpoints da conta do cidadão
    /// </summary>
    public interface IUsuario
    {
        /// <summary>
        /// Autentica o cidadão pelo login (CPF) e senha
        /// </summary>
        /// <param name="usuario">Login e senha</param>
        /// <returns>Token de acesso</returns>
        [Post("/Login")]
        [Headers("Authorization: Bearer")]
        Task<Token> Login([Body] Usuario usuario);

        /// <summary>
        /// Recupera os dados do cidadão autenticado
        /// </summary>
        /// <returns>Usuário</returns>
        [Get("/ObterUsuario")]
        [Headers("Authorization: Bearer")]
        Task<Usuario> GetUser();

        /// <summary>
        /// Registra o token de notificação do aparelho
        /// </summary>
        /// <param name="token">Token de notificação</param>
        /// <param name="tipoDispositivo">Tipo do dispositivo</param>
        [Post("/RegistrarTokenNotificacao/?token={token}&tipoDispositivo={tipoDispositivo}")]
        [Headers("Authorization: Bearer")]
        Task RegistraToken(string token, int tipoDispositivo);

        /// <summary>
        /// Encerra a sessão do token atual
        /// </summary>
        [Post("/Logout")]
        [Headers("Authorization: Bearer")]
        Task Logout();

        /// <summary>
        /// Altera a senha do cidadão autenticado
        /// </summary>
        /// <param name="senhaAtual">Senha atual</param>
        /// <param name="novaSenha">Nova senha</param>
        [Post("/ModificarSenha/?senhaAtual={senhaAtual}&novaSenha={novaSenha}")]
        [Headers("Authorization: Bearer")]
        Task ModificarSenha(string senhaAtual, string novaSenha);

        /// <summary>
        /// Cadastra uma nova senha com o token enviado por e-mail
        /// </summary>
        /// <param name="token">Token do e-mail de recuperação</param>
        /// <param name="senha">Nova senha</param>
        [Post("/CadastrarNovaSenha/?token={token}&senha={senha}")]
        [Headers("Authorization: Bearer")]
        Task CadastrarNovaSenha(string token, string senha);

        /// <summary>
        /// Cadastra um novo cidadão
        /// </summary>
        /// <param name="usuario">Dados do cadastro</param>
        [Post("/Registrar")]
        [Headers("Authorization: Bearer")]
        Task Registrar([Body] Usuario usuario);

        /// <summary>
        /// Recupera as imagens da identidade funcional do servidor autenticado
        /// </summary>
        /// <returns>Frente, verso e QR code</returns>
        [Get("/ObterIdentidadeFuncional")]
        [Headers("Authorization: Bearer")]
        Task<IdentidadeFuncional> GetIdentidadeFuncional();

        /// <summary>
        /// Envia o e-mail de recuperação de senha
        /// </summary>
        /// <param name="cpf">CPF do cidadão</param>
        /// <param name="email">E-mail cadastrado</param>
        [Post("/RecuperarSenha/?cpf={cpf}&email={email}")]
        [Headers("Authorization: Bearer")]
        Task RecuperarSenha(string cpf, string email);
    }
}

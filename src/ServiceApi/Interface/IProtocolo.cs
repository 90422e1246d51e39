using Refit;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Refit interface for filings, looked up by number and year as integers, so leading zeros in a
    /// typed number are not kept. Following and unfollowing use the filing id, not number and year,
    /// so GetProtocolo must run first to obtain it. Comentario travels in the query string.
    /// </summary>
    public interface IProtocolo
    {
        /// <summary>
        /// Obtém um protocolo
        /// </summary>
        /// <param name="numero">Numero do Protocolo</param>
        /// <param name="ano">Ano do Protocolo</param>
        /// <returns>Dados do Protocolo</returns>
        [Headers("Authorization: Bearer")]
        [Get("/ObterProtocolo/?numero={numero}&ano={ano}")]
        Task<Protocolo> GetProtocolo(int numero, int ano);

        /// <summary>
        /// Monitora um Protocolo
        /// </summary>
        /// <param name="idProtocolo">Id do Protocolo</param>
        /// <param name="comentario"> Criado pela pessoa em algum momento no aplicativo</param>
        /// <param name="notificacao"> É o campo que verifica se a pessoa deseja receber notificação sobre as alterações no site</param>
        /// <returns>Task</returns>
        [Post("/SalvarAcompanhamentoProtocolo?idProtocolo={idProtocolo}&comentario={comentario}&notificacao={notificacao}")]
        [Headers("Authorization: Bearer")]
        Task SalvarAcompanhamento(long idProtocolo, string comentario, bool notificacao);

        /// <summary>
        /// Deixa de monitorar um Protocolo
        /// </summary>
        /// <param name="idProtocolo">Id do Protocolo</param>
        /// <returns>Task</returns>
        [Delete("/ExcluirAcompanhamentoProtocolo?idProtocolo={idProtocolo}")]
        [Headers("Authorization: Bearer")]
        Task ExcluirAcompanhamento(long idProtocolo);

        /// <summary>
        /// Mostra os últimos Protocolos acompanhados pelo cidadão
        /// </summary>
        /// <returns>Task</returns>
        [Get("/ListarProtocolosAcompanhados")]
        [Headers("Authorization: Bearer")]
        Task<System.Collections.Generic.ICollection<Protocolo>> GetProtocolosAcompanhados();
    }
}

using Refit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Refit interface for citizen notifications. A null dataReferencia drops the value from the
    /// query string, leaving the server to decide the range. The two POST methods take the ids
    /// array as the request body, serialized as JSON by the configured content serializer. The
    /// header attribute only declares the Bearer scheme; a handler on the client has to supply the
    /// token.
    /// </summary>
    public interface INotificacao
    {
        /// <summary>
        /// Recupera as notificações já recebidas pelo cidadão
        /// </summary>
        /// <param name="dataReferencia">Data a partir da qual deseja verificar se existem novas notificações</param>
        /// <returns>Notificação não lida</returns>
        [Get("/ListarNotificacoesPosterioresData/?dataReferencia={dataReferencia}")]
        [Headers("Authorization: Bearer")]
        Task<ICollection<Notificacao>> GetNotificacoes(DateTimeOffset? dataReferencia);

        /// <summary>
        /// Recupera os dados de uma notificação
        /// </summary>
        /// <param name="id">Identificador da notificação</param>
        /// <returns>Notificação</returns>
        [Get("/ObterNotificacao/{id}")]
        [Headers("Authorization: Bearer")]
        Task<Notificacao> GetNotificacao(long id);

        /// <summary>
        /// Informa que uma ou mais notificações foram lidas
        /// </summary>
        /// <param name="idsNotificacao">Identificadores dos diários notificacao</param>
        [Post("/ListarDiarioNotificacaoVisualizada")]
        [Headers("Authorization: Bearer")]
        Task SetNotificacaoLida(long[] idsNotificacao);

        /// <summary>
        /// Recupera o total de notificações não lidas
        /// </summary>
        /// <returns>Total de notificações</returns>
        [Headers("Authorization: Bearer")]
        [Get("/ListarTotalNotificacoesPessoaNaoLidas")]
        Task<int> GetTotalNotificacoesNaoLidas();

        /// <summary>
        /// Recupera o diário de uma notificação
        /// </summary>
        /// <param name="idDiarioNotificacao">Identificador do diario</param>
        /// <returns>DiarioNotificacao</returns>
        [Get("/ObterDiarioNotificacao/?idDiarioNotificacao={idDiarioNotificacao}")]
        [Headers("Authorization: Bearer")]
        Task<NotificacaoDiario> GetDiarioNotificacao(long idDiarioNotificacao);

        /// <summary>
        /// Recupera a lista de Notificacoes
        /// </summary>
        /// <param name="idsNotificacao">Identificadores dos diários notificação</param>
        /// <returns>Lista de Notificacao</returns>
        [Post("/ListarNotificacoes")]
        [Headers("Authorization: Bearer")]
        Task<List<Notificacao>> GetListaNotificacoes(long[] idsNotificacao);
    }
}

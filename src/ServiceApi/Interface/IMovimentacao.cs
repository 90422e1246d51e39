using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Endpoint para a listagem de dados da movimentação processual
    /// </summary>
    public interface IMovimentacao
    {
        /// <summary>
        /// Busca todas as movimentações do processo
        /// </summary>
        /// <param name="IdProcesso">IdProcesso</param>
        /// <returns>Lista de movimentações do processo</returns>
        [Get("/ListarProcessoMovimentacao/?IdProcesso={idProcesso}")]
        [Headers("Authorization: Bearer")]
        Task<List<Movimentacao>> GetProcessoMovimentacao(long IdProcesso);

        /// <summary>
        /// Busca todas as movimentações do protocolo
        /// </summary>
        /// <param name="IdProtocolo">IdProtocolo</param>
        /// <returns>Lista de Movimentação do protocolo</returns>
        [Get("/ListarProtocoloMovimentacao/?IdProtocolo={idProtocolo}")]
        [Headers("Authorization: Bearer")]
        Task<List<Movimentacao>> GetProtocoloMovimentacao(long IdProtocolo);
    }
}

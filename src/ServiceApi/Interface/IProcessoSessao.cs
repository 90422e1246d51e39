using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Endpoint para a listagem das sessões de um processo
    /// </summary>
    public interface IProcessoSessao
    {
        /// <summary>
        /// Busca todas as sessões do processo
        /// </summary>
        /// <param name="IdProcesso">Identificador do processo</param>
        /// <returns>Lista de sessões do processo</returns>
        [Get("/ListarSessoesProcesso/?IdProcesso={IdProcesso}")]
        [Headers("Authorization: Bearer")]
        Task<ICollection<ProcessoSessao>> GetProcessoSessao(long IdProcesso);

    }
}

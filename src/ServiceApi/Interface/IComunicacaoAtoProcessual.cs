using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Endpoint para a listagem de Comunicacao Ato
    /// </summary>
    public interface IComunicacaoAtoProcessual
    {
        /// <summary>
        /// Busca dados sobre as comunicações ao processo
        /// </summary>
        /// <param name="IdProcesso">Identificador do processo</param>
        /// <returns>Lista de comunicações ao processo</returns>
        [Get("/Consulta?IdProcesso={IdProcesso}")]
        [Headers("Authorization: Bearer")]
        Task<ICollection<ComunicacaoAtoProcessual>> GetComunicacaoAtoProcessual(long IdProcesso);
    }
}

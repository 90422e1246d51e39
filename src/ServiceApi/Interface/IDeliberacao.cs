using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Endpoints para a listagem de Deliberação
    /// </summary>
    public interface IDeliberacao
    {
        /// <summary>
        /// Busca  resultado da deliberação de um processo
        /// </summary>
        /// <param name="IdProcesso">Identificador do processo</param>
        /// <returns>Lista de deliberações processuais</returns>
        [Get("/ListarDeliberacoes/?IdProcesso={IdProcesso}")]
        [Headers("Authorization: Bearer")]
        Task<ICollection<Deliberacao>> GetDeliberacoes(long IdProcesso);
    }
}

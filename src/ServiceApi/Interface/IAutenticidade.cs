using System.Threading.Tasks;
using BelriTia.Model;
using Refit;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Refit interface whose routes are relative to the base address the client is created with;
    /// the code is placed in the path, so Refit URL-encodes it as a path segment.
    /// </summary>
    public interface IAutenticidade
    {
        /// <summary>
        /// Recupera os dados de um codigo autenticidade
        /// </summary>
        /// <param name="codigo">codigo</param>
        /// <returns>Autenticidade</returns>
        [Headers("Authorization: Bearer")]
        [Get("/{codigo}")]
        Task<Autenticidade> GetConsultaAutenticidade(string codigo);
    }
}

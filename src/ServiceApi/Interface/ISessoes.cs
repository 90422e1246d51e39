using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Endpoints para a Sessao
    /// </summary>
    public interface ISessoes
    {
        /// <summary>
        /// Lista as Sessões que foram realizadas ou que acontecerão
        /// </summary>
        /// <returns>Sessao</returns>
        [Get("/ListarSessoes/?startRecord={startRecord}&maxRecords={maxRecords}")]
        [Headers("Authorization: Bearer")]
        Task<ICollection<Sessao>> GetSessoes(int startRecord, int? maxRecords);
    }
}

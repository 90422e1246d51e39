using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Endpoint para a listagem de documentos da movimentação processual
    /// </summary>
    public interface IProcessoDocumento
    {
        /// <summary>
        /// Busca todos os documentos do processo
        /// </summary>
        /// <param name="IdProcesso">Identificador do processo formatado</param>
        /// <returns>Lista de documentos do processo</returns>
        [Get("/ListarProcessoDocumentos/?IdProcesso={idProcesso}")]
        [Headers("Authorization: Bearer")]
        Task<List<ProcessoDocumento>> GetProcessoDocumentos(long IdProcesso);

        /// <summary>
        /// Busca todos os documentos da movimentação processual do acervo
        /// </summary>
        /// <param name="IdProcesso">Identificador do processo formatado</param>
        /// <returns>Lista de documentos do processo</returns>
        [Get("/ListarProcessoDocumentosAcervo/?IdProcesso={idProcesso}")]
        [Headers("Authorization: Bearer")]
        Task<List<ProcessoDocumento>> GetProcessoDocumentosAcervo(long IdProcesso);

    }
}

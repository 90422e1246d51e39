using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Endpoint para a personalizacao dos CardWidgets
    /// </summary>
    public interface IItemPersonalizacao
    {
        /// <summary>
        /// lista a personalizacao dos CardWidgets
        /// </summary>
        /// <returns>lista de ItemPersonalizacao</returns>
        [Get("/ListarPersonalizacaoItens")]
        [Headers("Authorization: Bearer")]
        Task<List<ItemPersonalizacao>> GetLista();
        
        /// <summary>
        /// altera a personalizacao de um CardWidget
        /// </summary>
        /// <param name="idItemPersonalizacao">Identificador do item de personalizacao</param>
        /// <returns>Resultado da alteracao</returns>
        [Post("/SetPersonalizacao/?idItemPersonalizacao={idItemPersonalizacao}")]
        [Headers("Authorization: Bearer")]
        Task<bool> SetItemPersonalizacao(long idItemPersonalizacao);
    }
}

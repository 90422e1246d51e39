using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Refit interface for news. A null maxRecords leaves the value out of the query string, so the
    /// server's own default page size applies; page is always sent, since it is not nullable.
    /// </summary>
    public interface INoticia
    {
        /// <summary>
        /// Recupera as notícias já recebidas pelo cidadão
        /// </summary>
        /// <param name="page">Página que o cidadão está consultando</param>
        /// <param name="maxRecords">Registros que serão retornados por consulta</param>
        /// <returns>Notícia</returns>
        [Headers("Authorization: Bearer")]
        [Get("/ListarNoticias/?page={page}&maxRecords={maxRecords}")]
        Task<ICollection<Noticia>> GetNoticias(int page, int? maxRecords);

        /// <summary>
        /// Recupera a notícia já recebidas pelo cidadão
        /// </summary>
        /// <param name="Id">Id da Notícia</param>
        /// <returns>Notícia</returns>
        [Headers("Authorization: Bearer")]
        [Get("/ObterNoticia/{id}")]
        Task<Noticia> GetNoticia(long Id);
    }
}

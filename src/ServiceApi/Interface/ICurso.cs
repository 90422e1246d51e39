using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Endpoint para a listagem de cursos
    /// </summary>
    public interface ICurso 
    {
        /// <summary>
        /// Recupera os cursos de uma categoria
        /// </summary>
        /// <param name="idCategoria">Identificador da categoria</param>
        /// <returns>Lista de cursos</returns>
        [Get("/ListarCursos/?idCategoria={idCategoria}")]
        [Headers("Authorization: Bearer")]
        Task<ICollection<Curso>> RecuperarCursos(long idCategoria);

        /// <summary>
        /// Recupera as categorias de cursos
        /// </summary>
        /// <returns>Lista de categorias</returns>
        [Get("/ListarCategorias")]
        [Headers("Authorization: Bearer")]
        Task<ICollection<CursoCategoria>> RecuperarCategorias();
    }
}

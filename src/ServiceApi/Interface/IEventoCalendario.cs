using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Endpoint para a listagem de eventos de calendário
    /// </summary>
    public interface IEventoCalendario
    {
        /// <summary>
        /// Recupera os eventos do calendário de obrigações
        /// </summary>
        /// <returns>Lista de eventos</returns>
        [Get("/ListarCalendarioObrigacoes")]
        [Headers("Authorization: Bearer")]
        Task<ICollection<EventoCalendario>> GetCalendarioObrigacoes();

        /// <summary>
        /// Recupera os eventos do calendário do servidor
        /// </summary>
        /// <returns>Lista de eventos</returns>
        [Get("/ListarCalendarioServidor")]
        [Headers("Authorization: Bearer")]
        Task<ICollection<EventoCalendario>> GetCalendarioServidor();
    }
}

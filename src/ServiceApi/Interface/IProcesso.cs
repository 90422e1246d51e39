using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTia.Model;

namespace BelriTia.ServiceApi.Interface
{
    /// <summary>
    /// Refit interface for cases. In GetProcessos every search field is sent as a query value;
    /// Refit omits null strings, so any combination of criteria can be left empty. startRecord is
    /// an offset, so with maxRecords 20 the second page would use startRecord 20. A null maxRecords
    /// leaves the page size to the server. SalvarAcompanhamento sends comentario in the query
    /// string rather than a body, so long comments lengthen the URL. The GET route for GetProcesso
    /// uses {id} while the parameter is Id; Refit matches these names case-insensitively.
    /// </summary>
    public interface IProcesso
    {
        /// <summary>
        /// Recupera um processo
        /// </summary>
        /// <param name="Id">Id do processo</param>
        /// <returns>Processo</returns>
        [Headers("Authorization: Bearer")]
        [Get("/ObterProcesso/{id}")]
        Task<Processo> GetProcesso(long Id);

        /// <summary>
        /// Recupera uma lista de processos dado critérios de pesquisa
        /// </summary>
        /// <param name="numero">Numero do processo</param>
        /// <param name="ano">Ano do processo</param>
        /// <param name="nomeParte">Nome da Parte</param>
        /// <param name="nomeProcurador">Nome do Procurador</param>
        /// <param name="cpfParte">Cpf da parte</param>
        /// <param name="oabProcurador"> Oab do Procurador</param>
        /// <param name="startRecord">Página que o cidadão está consultando</param>
        /// <param name="maxRecords">Registros que serão retornados por consulta</param>
        /// <returns>Processo</returns>
        [Headers("Authorization: Bearer")]
        [Get("/ListarProcesso/?numero={numero}&ano={ano}&nomeParte={nomeParte}&nomeProcurador={nomeProcurador}&cpfParte={cpfParte}&oabProcurador={oabProcurador}&startRecord={startRecord}&maxRecords={maxRecords}")]
        Task<ICollection<Processo>> GetProcessos(string numero, string ano, string nomeParte, string nomeProcurador, string cpfParte, string oabProcurador, int startRecord, int? maxRecords);

        /// <summary>
        /// Busca os processos apensos a um processo
        /// </summary>
        /// <param name="idProcesso">Id Processos</param>
        /// <param name="startRecord">Página que o cidadão está consultando</param>
        /// <param name="maxRecords">Registros que serão retornados por consulta</param>
        /// <returns>Lista de processos</returns>
        [Headers("Authorization: Bearer")]
        [Get("/ListarProcessosApensados/?idProcesso={idProcesso}&startRecord={startRecord}&maxRecords={maxRecords}")]
        Task<ICollection<Processo>> GetProcessosApensos(long idProcesso, int startRecord, int? maxRecords);

        /// <summary>
        /// Monitora um processo
        /// </summary>
        /// <param name="idProcesso">Id Processos</param>
        /// <param name="comentario"> Criado pela pessoa em algum momento no aplicativo</param>
        /// <param name="notificacao"> É o campo que verifica se a pessoa deseja receber notificação sobre as alterações no site</param>
        /// <returns>Task</returns>
        [Headers("Authorization: Bearer")]
        [Post("/SalvarAcompanhamento?idProcesso={idProcesso}&comentario={comentario}&notificacao={notificacao}")]
        Task SalvarAcompanhamento(long idProcesso, string comentario, bool notificacao);

        /// <summary>
        /// Deixa de monitorar um processo
        /// </summary>
        /// <param name="idProcesso">Id Processos</param>
        /// <returns>Task</returns>
        [Delete("/ExcluirAcompanhamentoProcesso?idProcesso={idProcesso}")]
        [Headers("Authorization: Bearer")]
        Task ExcluirAcompanhamento(long idProcesso);

        /// <summary>
        /// Mostra os últimos processos acompanhados pelo cidadão
        /// </summary>
        /// <returns>Task</returns>
        [Get("/ListarProcessosAcompanhados")]
        [Headers("Authorization: Bearer")]
        Task<ICollection<Processo>> GetProcessosAcompanhados();

    }
}

/*
 * Holds a case as it comes from the service: its identifiers, subject, state and rapporteur, its
 * latest movement, and one flag for each section. Nothing is computed here, and every value comes
 * from the payload.
 */
using System.Collections.Generic;

namespace BelriTia.Model
{
    /// <summary>
    /// Case as returned by the service. The ExibirAba flags say which sections the server offers.
    /// </summary>
    public class Processo
    {
        public long IdProcesso { get; set; }
        /// <summary>
        /// Nullable, so an absent follow state can be told apart from false.
        /// </summary>
        public bool? Acompanhando { get; set; }
        public string NumeroCompletoProcesso { get; set; }
        public string NumeroCompletoProtocolo { get; set; }
        public string AssuntoProtocolo { get; set; }
        public string DescricaoCompletaClassificacao { get; set; }
        public string EstadoProcesso { get; set; }
        public string Relator { get; set; }
        public Movimentacao UltimaMovimentacao { get; set; }
        /// <summary>
        /// Both lists start empty rather than null, so code that loops over them needs no null
        /// check unless the payload itself sets null.
        /// </summary>
        public List<string> UnidadeGestora { get; set; } = new List<string>();
        public List<string> Cobranca { get; set; } = new List<string>();

        public bool ExibirAbaApensos { get; set; }
        public bool ExibirAbaComunicacoesAtosProcessuais { get; set; }
        public bool ExibirAbaDeliberacaoColegiado { get; set; }
        public bool ExibirAbaDocumento { get; set; }
        public bool ExibirAbaDocumentoAcervo { get; set; }
        public bool ExibirAbaMovimentacoes { get; set; }
        public bool ExibirAbaRecursos { get; set; }
        public bool ExibirAbaSessao { get; set; }
        public bool ExibirAbaVideosProcesso { get; set; }
    }
}

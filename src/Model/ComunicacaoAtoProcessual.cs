/*
 * Builds display texts from the communication's dates. Each optional date pairs a Tem flag with a
 * text that is null when the date is absent.
 */
using System;

namespace BelriTia.Model
{
    /// <summary>
    /// Communication of a procedural act: its deadline, an extension and the reply's receipt.
    /// </summary>
    public class ComunicacaoAtoProcessual
    {
        public string Comunicacao { get; set; }
        public string Deliberacao { get; set; }
        public string Recebimento { get; set; }
        public DateTime Prazo { get; set; }
        public DateTime? ProrrogacaoPrazo { get; set; }
        public DateTime? DataRecebimentoResposta { get; set; }

        /// <summary>
        /// An empty Recebimento counts as no receipt, the same as null.
        /// </summary>
        public bool TemRecebimento => !string.IsNullOrEmpty(Recebimento);
        public string StrPrazo => "Prazo: " + Prazo.ToString("dd/MM/yyyy");
        public bool TemProrrogacaoPrazo => ProrrogacaoPrazo.HasValue;
        public string StrProrrogacaoPrazo => TemProrrogacaoPrazo ? "Prazo prorrogado para " + ProrrogacaoPrazo.Value.ToString("dd/MM/yyyy") : null;
        public bool TemDataResposta => DataRecebimentoResposta.HasValue;
        /// <summary>
        /// Null, not an empty string, when there is no reply date.
        /// </summary>
        public string StrDataRecebimentoResposta => TemDataResposta ? "Resposta recebida em " + DataRecebimentoResposta.Value.ToString("dd/MM/yyyy") : null;
    }
}

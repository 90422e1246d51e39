using System;

namespace BelriTia.Model
{
    /// <summary>
    /// Movement of a case or protocol between sectors. LineNumber is filled by the list that shows it.
    /// </summary>
    public class Movimentacao
    {
        public string LineNumber { get; set; }
        public string SiglaSetorOrigem { get; set; }
        public string SiglaSetorDestino { get; set; }
        public DateTime DataMovimentacao { get; set; }
        public DateTime? DataRecebimento { get; set; }

        public string StrDataMovimentacao => DataMovimentacao.ToString("dd/MM/yyyy HH:mm");
    }
}

/*
 * Session record whose Str members format its dates. The three availability dates are optional and
 * share one formatter.
 */
using System;

namespace BelriTia.Model
{
    /// <summary>
    /// Session in which a case was judged, with the addresses of its agenda, decisions and minutes.
    /// </summary>
    public class ProcessoSessao
    {
        public string Descricao { get; set; }
        public DateTime DataSessao { get; set; }
        public string Pauta { get; set; }
        public string Deliberacoes { get; set; }
        public string Ata { get; set; }
        public DateTime? DisponibilizacaoPauta { get; set; }
        public DateTime? DisponibilizacaoPautaDeliberacao { get; set; }
        public DateTime? DisponibilizacaoAta { get; set; }

        /// <summary>
        /// The session date also carries the time, as dd/MM/yyyy HH:mm.
        /// </summary>
        public string StrDataSessao => DataSessao.ToString("dd/MM/yyyy HH:mm");
        public string StrDisponibilizacaoPauta => Data(DisponibilizacaoPauta);
        public string StrDisponibilizacaoPautaDeliberacao => Data(DisponibilizacaoPautaDeliberacao);
        public string StrDisponibilizacaoAta => Data(DisponibilizacaoAta);

        /// <summary>
        /// A missing date shows as "-" instead of an empty text, so each field always has something
        /// to show; a present date is formatted as dd/MM/yyyy.
        /// </summary>
        private static string Data(DateTime? data) => data.HasValue ? data.Value.ToString("dd/MM/yyyy") : "-";
    }
}

/*
 * Data for a protocol record. Its display-only properties format the creation and last-movement
 * dates as dd/MM/yyyy HH:mm and join number and description with " - ".
 */
using System;

namespace BelriTia.Model
{
    public class Protocolo
    {
        public long Id { get; set; }
        public string NumeroCompleto { get; set; }
        public string Descricao { get; set; }
        public string Estado { get; set; }
        public long? IdProcesso { get; set; }
        public string NumeroCompletoProcesso { get; set; }
        public DateTime DataCriacao { get; set; }
        public DateTime DataUltimaMovimentacao { get; set; }
        public string SetorAtual { get; set; }
        public string SetorAnterior { get; set; }
        public string Interessados { get; set; }
        public bool? Acompanhando { get; set; }

        public string UltimaMovimentacao => DataUltimaMovimentacao.ToString("dd/MM/yyyy HH:mm");
        public string Entrada => DataCriacao.ToString("dd/MM/yyyy HH:mm");
        /// <summary>
        /// NumeroCompleto "10/2020" and Descricao "Recurso" give "10/2020 - Recurso". A null part
        /// becomes empty text.
        /// </summary>
        public string DescricaoCompleta => NumeroCompleto + " - " + Descricao;
    }
}

/*
 * Calendar event whose computed members, except DataFimVisivel and LongDateFim, are all read from
 * Inicio. Month and weekday names follow CultureInfo.CurrentCulture.
 */
using System;
using System.Globalization;

namespace BelriTia.Model
{
    /// <summary>
    /// Calendar event. The Str-like members are the texts of its card and of its month separator.
    /// </summary>
    public class EventoCalendario
    {
        public string Descricao { get; set; }
        public DateTime Inicio { get; set; }
        public DateTime Fim { get; set; }
        public bool AllDayEvent { get; set; }

        public int MesInicio => Inicio.Month;
        public int AnoInicio => Inicio.Year;
        /// <summary>
        /// Gives the month name in title case followed by the year, so events that share MesInicio
        /// and AnoInicio get the same separator text.
        /// </summary>
        public string DescricaoSeparador => CultureInfo.CurrentCulture.TextInfo.ToTitleCase(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Inicio.Month)) + " de " + Inicio.Year;
        public string DiaInicio => Inicio.ToString("dd");
        public string SemanaInicio => Inicio.ToString("ddd");
        public string HoraInicio => "Início às " + Inicio.ToString("HH:mm") + "h";
        /// <summary>
        /// The end time is shown only for events that are not all-day.
        /// </summary>
        public bool DataFimVisivel => !AllDayEvent;
        public string LongDateFim => "Término em " + Fim.ToString("dd/MM/yyyy") + " às " + Fim.ToString("HH:mm") + "h";
    }
}

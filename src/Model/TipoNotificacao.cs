using System;
using Xamarin.Forms;

namespace BelriTia.Model
{
    /// <summary>
    /// Group of notifications from one sender, with a count and the time of the last one.
    /// </summary>
    public class TipoNotificacao
    {
        public long Id { get; set; }
        public string Descricao { get; set; }
        public string CorRemetente { get; set; }
        public int Quantidade { get; set; }
        public DateTimeOffset UltimaNotificacao { get; set; }

        public string HoraUltimaNotificacao
        {
            get
            {
                // The offset's DateTime is converted to local time before comparing it with Now
                // and Today.
                DateTime data = UltimaNotificacao.DateTime.ToLocalTime();
                TimeSpan horas = DateTime.Now - data;
                // Today shows HH:mm. Anything else within 48 hours of now shows "Ontem". Older
                // ones show dd/MM/yy.
                if (data.Date == DateTime.Today)
                {
                    return data.ToString("HH:mm");
                }
                else if (horas.TotalHours < 48)
                {
                    return "Ontem";
                }
                else
                {
                    return data.ToString("dd/MM/yy");
                }
            }
        }

        public bool ExisteNova => Quantidade > 0;

        /// <summary>
        /// CorRemetente must be a valid hex color string.
        /// </summary>
        public Color ColorRemetente => Color.FromHex(CorRemetente);
    }
}

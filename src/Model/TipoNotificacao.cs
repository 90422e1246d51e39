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
                // The instant is taken in local time, whatever its offset, before comparing it with
                // Today.
                DateTime data = UltimaNotificacao.LocalDateTime;
                // Today shows HH:mm. The day before shows "Ontem". Older ones show dd/MM/yy.
                if (data.Date == DateTime.Today)
                {
                    return data.ToString("HH:mm");
                }
                else if (data.Date == DateTime.Today.AddDays(-1))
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

/*
 * Deliberation with its document address; ExibeDisponibilizacao is false when Disponibilizacao is
 * null or empty.
 */
namespace BelriTia.Model
{
    public class Deliberacao
    {
        public string Descricao { get; set; }
        public string Disponibilizacao { get; set; }
        public string UrlDocumento { get; set; }

        public bool ExibeDisponibilizacao => !string.IsNullOrEmpty(Disponibilizacao);
    }
}

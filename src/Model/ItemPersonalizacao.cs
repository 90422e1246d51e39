/*
 * Customisation option with its id, its description and whether it is selected.
 */
namespace BelriTia.Model
{
    public class ItemPersonalizacao
    {
        public long Id { get; set; }
        public string Descricao { get; set; }
        public bool Selected { get; set; }
    }
}

/*
 * Course category whose Id is what a tapped item passes to Detalhar.
 */
namespace BelriTia.Model
{
    public class CursoCategoria
    {
        public long Id { get; set; }
        public string Nome { get; set; }
    }
}

/*
 * News item holding its title, extract, publication time text, thumbnail and full body as HTML.
 */
namespace BelriTia.Model
{
    public class Noticia
    {
        public long Id { get; set; }
        public string Titulo { get; set; }
        public string Extrato { get; set; }
        public string TempoPublicacao { get; set; }
        public string ImagemThumbnail { get; set; }
        public string Html { get; set; }
    }
}

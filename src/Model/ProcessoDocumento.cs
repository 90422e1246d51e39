namespace BelriTia.Model
{
    /// <summary>
    /// Document of a case; Documento is the address of its PDF. LineNumber is filled by the list.
    /// </summary>
    public class ProcessoDocumento
    {
        public string LineNumber { get; set; }
        public string TituloDocumento { get; set; }
        public string Documento { get; set; }
    }
}

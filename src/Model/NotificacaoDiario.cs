namespace BelriTia.Model
{
    /// <summary>
    /// Gazette notice found for the user, as an HTML page.
    /// </summary>
    public class NotificacaoDiario
    {
        public string Html { get; set; }
    }
}

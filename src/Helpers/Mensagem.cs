/*
 * Carries a single notification count, TotalNotificacoes, with no other behavior.
 */
namespace BelriTia.Helpers
{
    public class Mensagem
    {
        public int TotalNotificacoes { get; set; }
    }
}

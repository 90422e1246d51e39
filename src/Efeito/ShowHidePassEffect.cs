using Xamarin.Forms;

namespace BelriTia.Efeito
{
    /// <summary>
    /// The effect name must match the one under which the platform effect is exported.
    /// </summary>
    public class ShowHidePassEffect : RoutingEffect
    {
        public ShowHidePassEffect() : base("Xamarin.ShowHidePassEffect") { }

        /// <summary>
        /// Id do texto do Entry com show e hide da senha.
        /// </summary>
        public string EntryText { get; set; }
    }
}

/*
 * Routing effect looked up by the name "Xamarin.UserEffect" and resolved to a platform
 * implementation registered under that name.
 */
using Xamarin.Forms;

namespace BelriTia.Efeito
{
    public class UserEffect : RoutingEffect
    {
        public UserEffect() : base("Xamarin.UserEffect") { }
    }
}

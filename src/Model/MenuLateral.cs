using System;
using Xamarin.Forms;

namespace BelriTia.Model
{
    /// <summary>
    /// Item of the side menu: the page it opens (TargetType with Args, as a popup when PopUp) and how
    /// it is drawn.
    /// </summary>
    public class MenuLateral
    {
        public string Nome { get; set; }
        public string Tab { get; set; }
        public string Icone { get; set; }
        public Type TargetType { get; set; }
        public string[] Args { get; set; }
        public bool PopUp { get; set; }
        public Color Cor { get; set; }
        public bool Visivel { get; set; } = true;
    }
}

/*
 * Declares a partial Xamarin.Forms resource dictionary with a parameterless constructor.
 */
using Xamarin.Forms.Xaml;

namespace BelriTia.CustomControls
{
    public partial class FontNameResources : global::Xamarin.Forms.ResourceDictionary
    {
        
        public FontNameResources()
        {
        }
    }
}

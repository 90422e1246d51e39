/*
 * Code-behind for a XAML content view whose constructor loads its compiled markup through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.CustomControls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityIndicator : ContentView
    {
        public ActivityIndicator()
        {
            InitializeComponent();
        }
    }
}

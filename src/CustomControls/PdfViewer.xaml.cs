/*
 * Subclasses WebView, adding nothing beyond loading its compiled XAML in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewer : WebView
    {
        public PdfViewer()
        {
            InitializeComponent();
        }
    }
}

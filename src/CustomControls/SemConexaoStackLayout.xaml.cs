/*
 * Code-behind for a StackLayout whose children are declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BelriTia.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SemConexaoStackLayout : StackLayout
	{
		public SemConexaoStackLayout()
		{
			// Creates the children declared in the XAML, which is compiled at build time.
			InitializeComponent();
		}
	}
}

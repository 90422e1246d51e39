using Rg.Plugins.Popup.Pages;

namespace BelriTia.Views
{
    /// <summary>
    /// Popup where a staff user chooses between the deadlines calendar and the staff calendar. The
    /// menu opens it with its item's arguments, which it does not need.
    /// </summary>
    public partial class SelecaoCalendarioPage : PopupPage
    {
        public SelecaoCalendarioPage(params string[] args)
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a page that lists calendar events. The constructor picks the calendar kind from
 * its first argument and defaults to obligations. OnAppearing asks the view model to load that
 * kind only while its event list is empty, then sets the navbar title. A tapped event is passed to
 * the view model's AdicionarCalendario. Each cell's binding change decides whether that cell shows
 * a month separator.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using BelriTia.Helpers;
using BelriTia.Model;
using BelriTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventoCalendarioPage : ContentPage
    {
        /// <summary>
        /// Any value other than the two known kinds loads nothing and leaves the navbar title
        /// empty.
        /// </summary>
        private string tipoCalendario;

        public EventoCalendarioPage(params string[] args)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            tipoCalendario = "CalendarioObrigacoes";

            // Only the first argument is read; any further arguments are ignored.
            if (args.Length > 0)
            {
                tipoCalendario = args[0];
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            SafeAreaHelper.SetSafeArea(this);

            // The loaders append, so coming back to the page keeps the events already loaded.
            if (!string.IsNullOrEmpty(tipoCalendario) && (this.BindingContext as EventoCalendarioViewModel).EventoCalendario.Count == 0)
            {
                var titulo = string.Empty;

                if (tipoCalendario == "CalendarioObrigacoes")
                {
                    titulo = "Calendário de obrigações";
                    await (this.BindingContext as EventoCalendarioViewModel).DataBindCalendarioObrigacoes();
                }
                else if (tipoCalendario == "CalendarioServidor")
                {
                    titulo = "Calendário do servidor";
                    await (this.BindingContext as EventoCalendarioViewModel).DataBindCalendarioServidor();
                }

                (this.BindingContext as EventoCalendarioViewModel).TituloNavbar = titulo;
            }
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                // The selection is cleared only after AdicionarCalendario finishes, so the row
                // stays highlighted while it runs.
                await (this.BindingContext as EventoCalendarioViewModel).AdicionarCalendario(e.Item as EventoCalendario);
                
                (sender as ListView).SelectedItem = null;
            }
        }

        private void ViewCell_BindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();

            // The cell is skipped until the page has its view model.
            if (this.BindingContext == null) { return; }

            var viewCell = (ViewCell)sender;
            var item = viewCell.BindingContext as EventoCalendario;
            if (item == null) { return; }

            // A month header shows on the event whose month/year differs from the previous event's in
            // the list, whatever order the cells, recycled or not, are bound in; others hide it.
            var eventos = (this.BindingContext as EventoCalendarioViewModel).EventoCalendario;
            // An item not found in the list gives -1, which leaves no previous event, so its
            // separator shows.
            var indice = eventos.IndexOf(item);
            var mesAnoEventoCorrente = $"{item.MesInicio}/{item.AnoInicio}";
            // For example, events in months A, A, B show separators on the first and third only.
            var mesAnoEventoAnterior = indice > 0 ? $"{eventos[indice - 1].MesInicio}/{eventos[indice - 1].AnoInicio}" : null;
            (viewCell.FindByName("Separador") as Frame).IsVisible = mesAnoEventoCorrente != mesAnoEventoAnterior;
        }
    }
}

/*
 * Lists the base URLs held by Endpoints as selectable entries and makes the chosen one the
 * app-wide API address. The constructor builds one entry per key/value pair, numbered from zero,
 * and then selects the entry whose Url equals the current Endpoints.BaseUrl. Choosing a different
 * entry rewrites that shared address and rebuilds the app's HTTP client.
 */
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Linq;
using BelriTia.ServiceApi;
using Xamarin.Forms;

namespace BelriTia.ViewModels
{
    public class ConfiguracaoDsnvViewModel : ViewModelBase
    {
        private ObservableCollection<Endpoints> _listaEndpoints;
        public ObservableCollection<Endpoints> ListaEndpoints
        {
            get { return _listaEndpoints; }
            set { _listaEndpoints = value; }
        }

        private int _selectedIndex;
        public int SelectedIndex
        {
            get { return _selectedIndex;  }
            set { _selectedIndex = value; }
        }

        private Endpoints _selectedEndpoint;
        public Endpoints SelectedEndpoint
        {
            get { return _selectedEndpoint; }
            // A null value is stored but raises no change notice. The client is rebuilt only when
            // the URL really changes, so reselecting the current entry, as the constructor does,
            // leaves it alone.
            set
            {
                _selectedEndpoint = value;

                if (value != null)
                {
                    if (Endpoints.BaseUrl != value.Url)
                    {
                        Endpoints.BaseUrl = value.Url;
                        App.InitHttpClient();
                    }

                    RaisePropertyChanged("SelectedEndpoint");
                }
            }
        }

        public ConfiguracaoDsnvViewModel(INavigationService navigationService)
            : base(navigationService, true)
        {
            TituloNavbar = "Configurações (desenvolvimento)";
            VoltarCommand = new Command(async () => await ExecuteVoltar());

            int index = 0;
            ListaEndpoints = new ObservableCollection<Endpoints>();
            foreach (var item in Endpoints.ListaBaseUrl)
            {
                ListaEndpoints.Add(new Endpoints() { Nome = item.Key, Url = item.Value, Index = index++ });
            }

            SelectedEndpoint = ListaEndpoints.Where(x => x.Url == Endpoints.BaseUrl).FirstOrDefault();
            // Index was set from the loop counter, so the selected index matches the entry's
            // position in ListaEndpoints.
            SelectedIndex = SelectedEndpoint.Index;
        }
    }
}

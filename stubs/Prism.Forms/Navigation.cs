// Stand-in for Prism.Navigation: parameters, the view model callbacks and a navigation service bound to
// one page that pushes registered pages by name and goes back through stacks, modals and popups.
// As on a phone, the page shown gets Appearing while the push or pop runs, before its view model
// is told OnNavigatedTo: the navigation yields to the main thread once the page is on screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prism.DryIoc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }
        void Add(string key, object value);
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _itens = new List<KeyValuePair<string, object>>();

        public int Count => _itens.Count;

        public void Add(string key, object value) => _itens.Add(new KeyValuePair<string, object>(key, value));

        /// <summary>
        /// Converts the stored value as the page reads it: "12" as long or int, long as int, T as T?.
        /// A missing key or a null value gives default(T).
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            var item = _itens.FirstOrDefault(x => x.Key == key);
            if (item.Key == null)
                return false;
            if (item.Value == null)
                return true;
            if (item.Value is T valor)
            {
                value = valor;
                return true;
            }
            var tipo = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            value = (T)Convert.ChangeType(item.Value, tipo, CultureInfo.InvariantCulture);
            return true;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _itens.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name);
        Task NavigateAsync(string name, INavigationParameters parameters);
        Task NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);
        Task GoBackAsync();
        Task GoBackAsync(INavigationParameters parameters);
        Task GoBackToRootAsync();
    }

    public class PageNavigationService : INavigationService
    {
        private readonly Page _page;

        public PageNavigationService(Page page)
        {
            _page = page;
        }

        private static INavigation Raiz => Application.Current.MainPage.Navigation;

        public Task NavigateAsync(string name) => NavigateAsync(name, null, null, true);

        public Task NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(name, parameters, null, true);

        public async Task NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            parameters = parameters ?? new NavigationParameters();
            var anterior = PaginasVisiveis();
            // Only one registered page name is resolved, whereas Prism's NavigateAsync also
            // accepts a URI of several segments with query parameters, which this stub does not
            // parse.
            var pagina = (Page)PrismApplication.Current.Container.Resolve(PrismApplication.Current.Container.PageType(name));
            (pagina.BindingContext as INavigationAware)?.OnNavigatingTo(parameters);

            if (useModalNavigation ?? !(_page.Parent is NavigationPage))
                await Raiz.PushModalAsync(pagina, animated);
            else
                await _page.Navigation.PushAsync(pagina, animated);
            await Task.Yield();

            Avisar(anterior, vm => vm.OnNavigatedFrom(parameters));
            Avisar(PaginasVisiveis(), vm => vm.OnNavigatedTo(parameters));
        }

        public Task GoBackAsync() => GoBackAsync(null);

        public async Task GoBackAsync(INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            var modal = Raiz.ModalStack.Contains(_page) || Raiz.ModalStack.Contains(_page.Parent as Page);
            if (modal)
                await Raiz.PopModalAsync();
            else
                await _page.Navigation.PopAsync();
            await Task.Yield();

            (_page.BindingContext as INavigatedAware)?.OnNavigatedFrom(parameters);
            (_page.BindingContext as IDestructible)?.Destroy();
            Avisar(PaginasVisiveis(), vm => vm.OnNavigatedTo(parameters));
        }

        public async Task GoBackToRootAsync()
        {
            var parameters = new NavigationParameters();
            var anterior = PaginasVisiveis();
            // Every modal is popped first, then each NavigationPage that is not at its root; Prism
            // pops only the current navigation stack and calls Destroy on the pages it removes,
            // but no removed page gets Destroy here.
            while (Raiz.ModalStack.Count > 0)
                await Raiz.PopModalAsync();
            NavigationPage navegacao;
            while ((navegacao = PaginasVisiveis().OfType<NavigationPage>().FirstOrDefault(x => x.CurrentPage != x.RootPage)) != null)
                await navegacao.PopToRootAsync();
            await Task.Yield();

            Avisar(anterior, vm => vm.OnNavigatedFrom(parameters));
            Avisar(PaginasVisiveis(), vm => vm.OnNavigatedTo(parameters));
        }

        /// <summary>
        /// The page on top (modal or popup first) and, through NavigationPage and TabbedPage, each
        /// current page inside it.
        /// </summary>
        public static List<Page> PaginasVisiveis()
        {
            var paginas = new List<Page>();
            var pagina = Raiz.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
            while (pagina != null)
            {
                paginas.Add(pagina);
                pagina = pagina is NavigationPage navegacao ? navegacao.CurrentPage
                       : pagina is MultiPage<Page> abas ? abas.CurrentPage
                       : null;
            }
            return paginas;
        }

        private static void Avisar(IEnumerable<Page> paginas, Action<INavigatedAware> acao)
        {
            foreach (var vm in paginas.Select(x => x.BindingContext).OfType<INavigatedAware>().Distinct())
                acao(vm);
        }
    }
}

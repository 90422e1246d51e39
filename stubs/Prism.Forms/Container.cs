// Stand-in for Prism.Ioc (backed by DryIoc in the real app): a small container with instances, type
// mappings, singletons and pages registered for navigation by name, resolved by constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance<TInterface>(TInterface instance);
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page;
    }

    public interface IContainerProvider
    {
        T Resolve<T>();
        object Resolve(Type type, Page page = null);
        Type PageType(string name);
    }

    public class Container : IContainerRegistry, IContainerProvider
    {
        private readonly Dictionary<Type, Func<Page, object>> _registros = new Dictionary<Type, Func<Page, object>>();
        private readonly Dictionary<string, Type> _paginas = new Dictionary<string, Type>();

        public Container()
        {
            _registros[typeof(INavigationService)] = page => new PageNavigationService(page);
        }

        public IContainerRegistry RegisterInstance<TInterface>(TInterface instance)
        {
            _registros[typeof(TInterface)] = _ => instance;
            return this;
        }

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            _registros[typeof(TFrom)] = page => Criar(typeof(TTo), page);
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            var unico = new Lazy<object>(() => Criar(typeof(TTo), null));
            _registros[typeof(TFrom)] = _ => unico.Value;
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page
        {
            _paginas[name ?? typeof(TView).Name] = typeof(TView);
            return this;
        }

        public Type PageType(string name) =>
            _paginas.TryGetValue(name, out var tipo) ? tipo : throw new KeyNotFoundException($"Página não registrada para navegação: {name}");

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type, Page page = null) =>
            _registros.TryGetValue(type, out var fabrica) ? fabrica(page) : Criar(type, page);

        /// <summary>
        /// Uses the public constructor with the most parameters that the container can resolve; a
        /// params string[] gets an empty array.
        /// </summary>
        private object Criar(Type type, Page page)
        {
            // If no constructor qualifies, or the type is an interface, First throws
            // InvalidOperationException, whereas DryIoc reports an unresolvable type with its own
            // ContainerException.
            var construtor = type.GetConstructors()
                .Where(c => c.GetParameters().All(p => p.ParameterType == typeof(string[]) || _registros.ContainsKey(p.ParameterType)))
                .OrderByDescending(x => x.GetParameters().Length).First();
            var argumentos = construtor.GetParameters()
                .Select(p => p.ParameterType == typeof(string[]) ? new string[0] : Resolve(p.ParameterType, page))
                .ToArray();
            return construtor.Invoke(argumentos);
        }
    }
}

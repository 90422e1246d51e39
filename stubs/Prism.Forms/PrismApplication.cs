// Stand-in for Prism.DryIoc.PrismApplication: builds the container, lets the app register its types and
// pages, then calls OnInitialized.
using Prism.Ioc;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : Application
    {
        public new static PrismApplication Current => (PrismApplication)Application.Current;

        public IContainerProvider Container { get; }

        protected PrismApplication()
        {
            var container = new Container();
            Container = container;
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            RegisterTypes(container);
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

// Stand-in for Prism.Mvvm.ViewModelLocator: AutowireViewModel sets the view's BindingContext at once,
// with the view model named after the view (BelriTia.Views.CursoPage -> BelriTia.ViewModels.CursoViewModel).
using System;
using Prism.DryIoc;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
                propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is bool autowire && autowire && bindable is Element view)
                view.BindingContext = PrismApplication.Current.Container.Resolve(ViewModelType(view.GetType()), view as Page);
        }

        public static Type ViewModelType(Type viewType)
        {
            // The Page suffix is dropped, whereas Prism's default convention keeps it, so
            // CursoPage maps to CursoPageViewModel there.
            var nome = viewType.Name.EndsWith("Page") ? viewType.Name.Substring(0, viewType.Name.Length - 4) : viewType.Name;
            var espaco = viewType.Namespace.Replace(".Views", ".ViewModels");
            return viewType.Assembly.GetType($"{espaco}.{nome}ViewModel", true);
        }
    }
}

// Stand-in for Prism.Forms (not served here): MVVM helpers. BindableBase raises PropertyChanged;
// ViewModelLocator.AutowireViewModel builds a view's view model through the container (registered
// pair, or Views.X -> ViewModels.XViewModel) and sets it as the BindingContext. Also maps the
// http://prismlibrary.com XAML namespace.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation")]
[assembly: XmlnsPrefix("http://prismlibrary.com", "prism")]

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached(
            "AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
            propertyChanged: (view, oldValue, newValue) => { if (newValue is true) Autowire(view); });

        public static bool? GetAutowireViewModel(BindableObject view) => (bool?)view.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject view, bool? value) => view.SetValue(AutowireViewModelProperty, value);

        // Runs while XAML is loaded, which can be inside the container's construction of the page.
        static void Autowire(BindableObject view)
        {
            var container = PrismContainer.Current
                ?? throw new InvalidOperationException("ViewModelLocator needs a PrismApplication to build view models.");
            var viewType = view.GetType();
            // Take a view named with a View suffix, such as Views.MainView. This stub looks for
            // ViewModels.MainViewViewModel. Prism's default resolver adds only Model after a name
            // ending in View, so it looks for ViewModels.MainViewModel.
            var vmType = container.ViewModelType(viewType)
                ?? viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (vmType == null) return;
            var service = PageNavigationService.For(view, container);
            view.BindingContext = PageNavigationService.With(service, null, () => container.Resolve(vmType));
        }
    }
}

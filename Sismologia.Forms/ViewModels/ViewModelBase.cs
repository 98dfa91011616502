/*
 * Common base for the view models: it holds the Prism navigation service, an optional dialog
 * service and a bindable Title, and offers empty lifecycle hooks that subclasses override.
 */
namespace Sismologia.Forms.ViewModels
{
    using Prism.AppModel;
    using Prism.Navigation;
    using Prism.Services;
    using System.Runtime.CompilerServices;

    public class ViewModelBase : global::Prism.Mvvm.BindableBase, IInitialize, INavigationAware, IDestructible
    {
        public ViewModelBase(INavigationService navigationService,IPageDialogService dialog)
        {
            this.NavigationService = navigationService;
            this.PageDialogService = dialog;
        }

        /// <summary>
        /// With this constructor PageDialogService stays null, so view models built this way must
        /// not use it.
        /// </summary>
        public ViewModelBase(INavigationService navigationService)
        {
            this.NavigationService = navigationService;
        }

        protected IPageDialogService PageDialogService { get;private set; }

        protected INavigationService NavigationService { get; private set; }

        private string _title;

        /// <summary>
        /// The page title that a view model may set.
        /// </summary>
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Prism lifecycle hooks, left empty so each subclass overrides only the ones it needs.
        /// </summary>
        public virtual void Destroy()
        {
        }

        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }
    }
}

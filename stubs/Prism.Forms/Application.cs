// Stand-in for Prism.Forms (not served here): the application base. PrismApplication builds the
// container, registers Prism's own services, lets the platform and the app register theirs, starts the
// app, and passes OnResume/OnSleep to the page shown. Also the dialog service and lifecycle interface.
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplication : Application
    {
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new PrismContainer();
            PrismContainer.Current = container;
            Container = container;
            container.RegisterInstance<IContainerProvider>(container);
            container.RegisterInstance<IContainerRegistry>(container);
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            // A page (and its view model) built by navigation gets the service of that page.
            container.RegisterFactory(typeof(INavigationService),
                () => PageNavigationService.Pending ?? new PageNavigationService(container));
            NavigationService = new PageNavigationService(container);
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        /// <summary>Not tied to a page: absolute names set MainPage, relative ones start at the page shown.</summary>
        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected override void OnResume()
        {
            base.OnResume();
            ToCurrentPage(l => l.OnResume());
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            ToCurrentPage(l => l.OnSleep());
        }

        void ToCurrentPage(Action<IApplicationLifecycleAware> action)
        {
            var page = PageNavigationService.CurrentPage(this);
            if (page == null) return;
            foreach (var target in PageNavigationService.Targets(new[] { page }).OfType<IApplicationLifecycleAware>())
                action(target);
        }
    }
}

namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
    }

    /// <summary>
    /// Alerts are sent from Application.Current.MainPage as Page.DisplayAlert does, on the
    /// Page.AlertSignalName message, for the platform to answer. (Page.DisplayAlert itself holds the
    /// alert back until a renderer has enabled the page, which never happens headless.)
    /// </summary>
    internal sealed class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            DisplayAlertAsync(title, message, null, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            var page = Application.Current?.MainPage
                ?? throw new InvalidOperationException("There is no MainPage to show the alert on.");
            var args = new AlertArguments(title, message, acceptButton, cancelButton);
            MessagingCenter.Send(page, Page.AlertSignalName, args);
            return args.Result.Task;
        }
    }
}
